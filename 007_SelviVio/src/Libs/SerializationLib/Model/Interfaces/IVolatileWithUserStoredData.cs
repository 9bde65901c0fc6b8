using System.Collections.Generic;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Libs.SerializationLib.Model.Interfaces
{
  /// <summary>
  /// Volatile data that brings stored user data along, so receivers can update their copies.
  /// </summary>
  public interface IVolatileWithUserStoredData
  {
    IEnumerable<UserStoredData> GetUserStored();
  }
}
