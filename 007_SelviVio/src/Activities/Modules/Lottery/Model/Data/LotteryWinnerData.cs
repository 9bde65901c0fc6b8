/*
 * Firestore-serialized shared broadcast that names the lottery winner by user id and display name.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Lottery.Model.Data
{
  [FirestoreData]
  public class LotteryWinnerData : VolatileSharedData
  {
    [FirestoreProperty]
    public int WinnerUserId { get; set; }

    [FirestoreProperty]
    public string WinnerName { get; set; }
  }
}
