/*
 * Firestore-serialized realtime state of a flipchart in a session. It holds card zone indexes,
 * card X and Y coordinates in separate arrays, the indexes of cards being edited, a background
 * sprite index, a start id and a finish flag.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;

namespace SelviVio.Activities.Modules.Flipchart.Model.Data
{
  [FirestoreData]
  public class FlipChartRealtimeData : SessionActivityData
  {
    /// <summary>
    /// Fixed data id for this state; FlipchartResultsModel uses it when it sends a reset.
    /// </summary>
    public const int FlipChartDataId = 1;

    [FirestoreProperty]
    public int[] CardZonePosition { get; set; } = new int[0];
        
    [FirestoreProperty]
    public float[] CardsPositionsX { get; set; } = new float[0];

    [FirestoreProperty]
    public float[] CardsPositionsY { get; set; } = new float[0];

    [FirestoreProperty]
    public int[] IndexesOfEditingCards { get; set; } = new int[0];

    // -1 it's no any sprite
    [FirestoreProperty]
    public int BackgroundSpriteIndex { get; set; } = -1;

    [FirestoreProperty]
    public long ActivityStartId { get; set; }
        
    [FirestoreProperty]
    public bool IsFinished { get; set; }
  }
}
