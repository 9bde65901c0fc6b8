/*
 * Question popup for table polls that turns on result display and sending; the result text shows
 * the score, and the sent session data carries the start id, the score and the elapsed time.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Volatile;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class TablePollPopupSubview : BaseQuestionsPopupSubview
    {
        /// <summary>
        /// Format string whose {0} placeholder receives ResultScore in ShowResult.
        /// </summary>
        [SerializeField] private string _result = "Вітаємо! Ваш результат:\n<color=#FF8A00><size=150><b>{0}</b></size></color>";
        
        protected override bool ToShowResult => true;

        protected override bool ToSendResult => true;

        public void StartWith(QuestionsPollData questionsPollData)
        {
            BaseStart(questionsPollData);
        }

        protected override void ShowResult()
        {
            base.ShowResult();
            _textResult.ChangeId(_result, ResultScore);
        }

        protected override void SendResult()
        {
            base.SendResult();

            SessionUserData.Data.Long = ActivityStartId;
            // The second value is the real time in seconds since StartTime; for example, StartTime
            // 100.0 and a current time of 145.5 give 45.5.
            SessionUserData.Data.FloatArray = new []{ResultScore, Time.realtimeSinceStartup - StartTime};
            CommunicationSystem.SendSessionUser(SessionUserData, VolatileLevel.NearbyRooms);
        }
    }
}
