/*
 * Plain payload for question polls: the question list, the activity start id, and flags for
 * multiple choice, time limit, team mode and captain role, filled in by the activity classes.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Common
{
    public class QuestionsPollData
    {
        public List<QuestionData> Questions { get; set; }

        public long ActivityStartId { get; set; }
        
        public bool CanSelectMany { get; set; }
        
        public float QuestionTimeLimit { get; set; }
        
        public bool IsForTeam { get; set; }
        
        public int PlayerRoleCaptain { get; set; }
    }
}
