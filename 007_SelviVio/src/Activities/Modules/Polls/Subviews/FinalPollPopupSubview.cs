/*
 * Scored test variant of the base poll that keeps per-user server data for the activity: starting
 * counts an attempt, and finishing shows the score and sends it to nearby rooms with the elapsed
 * time, email and badge details.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class FinalPollPopupSubview : BaseQuestionsPopupSubview
    {
        [SerializeField] private string _result = "Вітаємо! Ваш результат:\n<color=#FF8A00><size=150><b>{0}</b></size></color>";
        
        private UniversalServerUserData _userData;

        protected override bool ToShowResult => true;
        protected override bool ToSendResult => true;

        public void StartWith(QuestionsPollData questionsPollData)
        {
            // Server data is loaded before the attempt is counted, and SendUserStartFinalTest runs
            // after BaseStart because it needs the poll data behind ActivityStartId.
            _userData = UsersModel.GetOrInitServer<UniversalServerUserData>(UsersModel.CurrentUserId);
            BaseStart(questionsPollData);
            SendUserStartFinalTest();
        }
        
        protected override void ShowResult()
        {
            base.ShowResult();
            _textResult.ChangeId(_result, ResultScore);
        }
        
        protected override void SendResult()
        {
            base.SendResult();
            // Keeps only the attempt counter; a null IntArray gives 0.
            int tryNumber = _userData.Data.IntArray?[0] ?? 0;
            _userData.Data.IntArray = new [] { tryNumber };
            // The second value is the seconds from BaseStart until sending.
            _userData.Data.FloatArray = new [] { ResultScore, Time.realtimeSinceStartup - StartTime };
            _userData.Data.StringArray = new[]
            {
                SharedModel.StartEventData._userEmail,
                UsersModel.CurrentBadge.Name, UsersModel.CurrentBadge.Position, UsersModel.CurrentBadge.Company
            };
            CommunicationSystem.SendServerUser(_userData, VolatileLevel.NearbyRooms);
        }
        
        private void SendUserStartFinalTest()
        {
            // Data from another activity start is replaced by a fresh record with a zeroed
            // counter, so counting restarts per activity: the first start sends 1 and a second
            // start of the same activity sends 2.
            if (_userData.Data.Long != ActivityStartId)
            {
                _userData.Data = new UniversalSerializedData
                {
                    IntArray = new int[1],
                    Long = ActivityStartId
                };
            }

            _userData.Data.IntArray[0]++;
            CommunicationSystem.SendServerUser(_userData, VolatileLevel.NearbyRooms);
        }
    }
}
