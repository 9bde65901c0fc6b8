/*
 * Firestore-mapped scoreboard row holding one owner's scores; Scores must be set before TotalScore
 * sums it. Comparison orders rows by total, highest first, so totals 5 and 9 sort as 9 then 5.
 */
using System;
using System.Linq;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;

namespace SelviVio.Activities.Model.Data.Scoreboard
{
    [FirestoreData]
    public class ScoreboardRowData : SerializedData
    {
        [FirestoreProperty]
        public float[] Scores { get; set; }
        [FirestoreProperty]
        public string OwnerName { get; set; } = string.Empty;
        [FirestoreProperty]
        public int OwnerId { get; set; }

        public float TotalScore => Scores.Sum();

        public static readonly Comparison<ScoreboardRowData> Comparison = (lhs, rhs) => rhs.TotalScore.CompareTo(lhs.TotalScore);
    }
}
