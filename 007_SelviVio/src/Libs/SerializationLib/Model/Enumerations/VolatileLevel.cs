namespace SelviVio.Libs.SerializationLib.Model.Enumerations
{
  /// <summary>
  /// How far volatile data is spread: not at all, to everyone, to the sender's room, to the rooms
  /// near it, or to the players of one activity.
  /// </summary>
  public enum VolatileLevel
  {
    NoVolatileDistribution,
    Shared,
    Room,
    NearbyRooms,
    Activity,
  }
}
