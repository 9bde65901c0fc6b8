/*
 * Variant of the base poll that sends its result instead of showing it: after Finish it writes
 * this activity start id and the first answer set into the session user data, which keeps
 * BaseStart from reopening it, sends that data to nearby rooms and hides.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class DiagramPollPopupSubview : BaseQuestionsPopupSubview
    {
        protected override bool ToShowResult => false;
        protected override bool ToSendResult => true;
        
        public void StartWith(QuestionsPollData questionsPollData)
        {
            BaseStart(questionsPollData);
        }

        protected override void SendResult()
        {
            base.SendResult();
            SessionUserData.Data.Long = ActivityStartId;
            SessionUserData.Data.IntArray = AnswersCollection[0].Answers;
            CommunicationSystem.SendSessionUser(SessionUserData, VolatileLevel.NearbyRooms, 0);
        }
    }
}
