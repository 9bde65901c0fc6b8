/*
 * Offers a final quiz after a delay. Questions are gathered once from QuestionData holders under a
 * container object and shuffled. When the activity starts, StartPollIfNeed runs after _delay and
 * reads the current user's server data. Unless that data already records this activity start with
 * stored values, it shows a confirmation popup. The popup's callback hands the shuffled questions
 * to PollsModule.StartFinalPoll as a single-choice, individual poll.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public class FinalPollActivity : ActivityWithoutSettings
    {
        /// <summary>
        /// Lazy accessor, so the list exists even if it is read before Awake has run.
        /// </summary>
        private List<QuestionData> Questions
        {
            get
            {
                if (_questions == null)
                {
                    InitData();
                }
                
                return _questions;
            }
        }

        [SerializeField] private GameObject _gameObjectQuestionsContainer;
        [SerializeField] private float _delay = 10;
        [SerializeField] private string _textConfirmPopup = "Бажаєте пройти зараз фінальний тест?";
        
        private List<QuestionData> _questions;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            // Deferred through CoroutinesUtil.CallAfter by _delay, with this component passed
            // along with the callback.
            CoroutinesUtil.CallAfter(_delay, this, StartPollIfNeed);
        }

        private void Awake()
        {
            if (_questions == null)
            {
                InitData();
            }
        }

        private void InitData()
        {
            _questions = new List<QuestionData>();
            var questionsData = DataHolderUtil.GetAllFrom<QuestionData>(_gameObjectQuestionsContainer, false);
            // Random.Range(int, int) excludes its maximum, so Count + 1 lets an item be appended
            // at the end. The first item goes to index 0, and the order is shuffled once per component
            // instance.
            questionsData.ForEach(i => _questions.Insert(Random.Range(0, _questions.Count + 1), i));
        }

        private void StartPollIfNeed()
        {
            var activityStartId = ActivitiesUtil.GetActivityStartId(ActivityId);
            var data = UsersModel.GetOrInitServer<UniversalServerUserData>(UsersModel.CurrentUserId);
            // The popup is skipped only when both hold: the stored Long equals this start id and
            // FloatArray has entries. For example, an equal Long with FloatArray {7, 30.5} shows
            // no popup, while a different Long shows it even if values are stored.
            if (data.Data.Long != activityStartId || data.Data.FloatArray.Length == 0)
            {
                Confirm.Show(_textConfirmPopup, () =>
                {
                    PollsModule.StartFinalPoll(new QuestionsPollData()
                    {
                        Questions = Questions,
                        ActivityStartId = activityStartId,
                        CanSelectMany = false,
                        IsForTeam = false,
                        PlayerRoleCaptain = 0
                    });
                });
            }
        }
    }
}
