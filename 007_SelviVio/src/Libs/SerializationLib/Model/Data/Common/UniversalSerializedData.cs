using System;
using Firebase.Firestore;

namespace SelviVio.Libs.SerializationLib.Model.Data.Common
{
  /// <summary>
  /// General-purpose slots for data that needs no class of its own.
  /// </summary>
  [FirestoreData]
  public class UniversalSerializedData : SerializedData
  {
    [FirestoreProperty]
    public int Int { get; set; }

    [FirestoreProperty]
    public long Long { get; set; }

    [FirestoreProperty]
    public int[] IntArray { get; set; } = Array.Empty<int>();

    [FirestoreProperty]
    public float[] FloatArray { get; set; } = Array.Empty<float>();

    [FirestoreProperty]
    public string[] StringArray { get; set; } = Array.Empty<string>();
  }
}
