/*
 * Variant of the base poll that shows a text result instead of a score. It takes the first answer
 * index of each question, shows the first matching matrix result or else a random one, and wraps
 * that result's index by the result count, so index 5 with 4 results shows result 1.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class MatrixPollPopupSubview : BaseQuestionsPopupSubview
    {
        private MatrixQuestionsPollData _data;
        
        protected override bool ToShowResult => true;
        protected override bool ToSendResult => false;
        
        public void StartWith(MatrixQuestionsPollData data)
        {
            _data = data;
            BaseStart(data);
        }

        protected override void ShowResult()
        {
            base.ShowResult();
            
            var answers = AnswersCollection.ConvertAll(a => a.Answers[0]);
            MatrixResultData matrixResultData = _data.MatrixResults.Find(m => m.IsSuitable(answers));
            matrixResultData = matrixResultData ?? RandomUtil.GetRandomFrom(_data.MatrixResults);
            _textResult.ChangeId(_data.Results[matrixResultData._resultIndex % _data.Results.Count]);
        }
    }
}
