/*
 * Firestore-mapped scoreboard of one activity: its rows plus ActivityStartId, which
 * ScoreboardModel compares with the current start id to decide whether to clear the rows.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;

namespace SelviVio.Activities.Model.Data.Scoreboard
{
    [FirestoreData]
    public class ScoreboardData : ServerActivityData
    {
        [FirestoreProperty]
        public long ActivityStartId { get; set; }
        [FirestoreProperty]
        public List<ScoreboardRowData> Rows { get; set; } = new ();
    }
}
