/*
 * Unity Color, Vector2, Vector3 and Pose values mapped to plain float properties that
 * SerializedData can store. Each class converts implicitly in both directions by copying component
 * by component, so a stored field can be assigned a Unity value and read back as one without
 * casts. PoseSerializedData nests a Vector3SerializedData for its position and keeps the rotation
 * as four quaternion floats.
 */
using Firebase.Firestore;
using UnityEngine;

namespace SelviVio.Libs.SerializationLib.Model.Data.Common
{
  /// <summary>
  /// Unity values in a serializable form, converted both ways implicitly.
  /// </summary>
  [FirestoreData]
  public class ColorSerializedData : SerializedData
  {
    [FirestoreProperty] public float R { get; set; }
    [FirestoreProperty] public float G { get; set; }
    [FirestoreProperty] public float B { get; set; }
    [FirestoreProperty] public float A { get; set; }

    /// <summary>
    /// Components map one to one in the order r, g, b, a, so a color of (1, 0.5, 0, 1) is stored as
    /// R 1, G 0.5, B 0, A 1.
    /// </summary>
    public static implicit operator Color(ColorSerializedData data) => new Color(data.R, data.G, data.B, data.A);

    public static implicit operator ColorSerializedData(Color color) =>
      new ColorSerializedData { R = color.r, G = color.g, B = color.b, A = color.a };
  }

  [FirestoreData]
  public class Vector2SerializedData : SerializedData
  {
    [FirestoreProperty] public float X { get; set; }
    [FirestoreProperty] public float Y { get; set; }

    public static implicit operator Vector2(Vector2SerializedData data) => new Vector2(data.X, data.Y);

    public static implicit operator Vector2SerializedData(Vector2 vector) => new Vector2SerializedData { X = vector.x, Y = vector.y };
  }

  [FirestoreData]
  public class Vector3SerializedData : SerializedData
  {
    [FirestoreProperty] public float X { get; set; }
    [FirestoreProperty] public float Y { get; set; }
    [FirestoreProperty] public float Z { get; set; }

    public static implicit operator Vector3(Vector3SerializedData data) => new Vector3(data.X, data.Y, data.Z);

    public static implicit operator Vector3SerializedData(Vector3 vector) =>
      new Vector3SerializedData { X = vector.x, Y = vector.y, Z = vector.z };
  }

  [FirestoreData]
  public class PoseSerializedData : SerializedData
  {
    /// <summary>
    /// Starts at a zero vector, so a pose whose stored data lacks a position still converts to the
    /// origin.
    /// </summary>
    [FirestoreProperty] public Vector3SerializedData Position { get; set; } = new Vector3SerializedData();
    [FirestoreProperty] public float RotationX { get; set; }
    [FirestoreProperty] public float RotationY { get; set; }
    [FirestoreProperty] public float RotationZ { get; set; }
    /// <summary>
    /// W defaults to 1 so an unfilled pose converts to the identity rotation (0, 0, 0, 1) and not
    /// an all-zero quaternion.
    /// </summary>
    [FirestoreProperty] public float RotationW { get; set; } = 1f;

    /// <summary>
    /// data.Position goes through the Vector3SerializedData conversion to build the Unity position.
    /// </summary>
    public static implicit operator Pose(PoseSerializedData data) =>
      new Pose(data.Position, new Quaternion(data.RotationX, data.RotationY, data.RotationZ, data.RotationW));

    /// <summary>
    /// Assigning pose.position to Position goes through the Vector3 conversion, which builds a new
    /// Vector3SerializedData.
    /// </summary>
    public static implicit operator PoseSerializedData(Pose pose) => new PoseSerializedData
    {
      Position = pose.position,
      RotationX = pose.rotation.x,
      RotationY = pose.rotation.y,
      RotationZ = pose.rotation.z,
      RotationW = pose.rotation.w,
    };
  }
}
