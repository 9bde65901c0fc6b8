using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Libs.SerializationLib.Model.Interfaces
{
  /// <summary>
  /// Volatile data that carries the sender's badge, stamped on sending.
  /// </summary>
  public interface IVolatileNeedSetBadgeData
  {
    void SetBadgeData(UserStoredData badgeData);
  }
}
