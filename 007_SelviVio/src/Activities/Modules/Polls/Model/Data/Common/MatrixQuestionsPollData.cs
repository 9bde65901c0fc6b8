/*
 * Extends the question poll payload with matrix result mappings and result strings; the
 * constructor pins the inherited flags to a single-choice, untimed, individual poll with captain
 * role 0.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Common
{
    public class MatrixQuestionsPollData : QuestionsPollData
    {
        public List<MatrixResultData> MatrixResults { get; set; }

        public List<string> Results { get; set; } 

        public MatrixQuestionsPollData()
        {
            CanSelectMany = false;
            QuestionTimeLimit = 0;
            IsForTeam = false;
            PlayerRoleCaptain = 0;
        }
    }
}
