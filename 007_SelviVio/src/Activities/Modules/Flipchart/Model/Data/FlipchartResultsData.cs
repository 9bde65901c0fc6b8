/*
 * Firestore-mapped result record tied to one activity start, with per-card parallel lists of
 * indexes, X and Y positions and results.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Activities.Modules.Flipchart.Model.Data {
    [FirestoreData]
    public class FlipchartResultsData : ServerSharedData {
        [FirestoreProperty]
        public long ActivityStartId { get; set; }
        
        [FirestoreProperty]
        public List<int> IndexesOfUserCards { get; set; } = new List<int>();
        [FirestoreProperty]
        public List<float> CardsPositionsX { get; set; } = new List<float>();
        [FirestoreProperty]
        public List<float> CardsPositionsY { get; set; } = new List<float>();
        [FirestoreProperty]
        public List<bool> CardsResults { get; set; } = new List<bool>();
        /// <summary>
        /// Stays -1 until a background index is set.
        /// </summary>
        [FirestoreProperty]
        public int BackgroundSpriteIndex { get; set; } = -1;
    }
}
