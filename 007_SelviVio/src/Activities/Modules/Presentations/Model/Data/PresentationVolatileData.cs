/*
 * Firestore-mapped message carrying pointer visibility and a pointer position normalized to 0..1
 * over the slide area; PresentationsTopSubview sends it through the chat service.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using UnityEngine;

namespace SelviVio.Activities.Modules.Presentations.Model.Data
{
  [FirestoreData]
  public class PresentationVolatileData : VolatileActivityData
  {
    [FirestoreProperty]
    public bool ToShowPointer { get; set; }
    /// <summary>
    /// Assigning a Vector2 here relies on an implicit conversion from Vector2 to
    /// Vector2SerializedData.
    /// </summary>
    [FirestoreProperty]
    public Vector2SerializedData PointerNormalizedPosition { get; set; } = Vector2.zero;
  }
}
