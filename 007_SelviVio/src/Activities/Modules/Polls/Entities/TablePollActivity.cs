/*
 * Starts a table poll from QuestionData holders found under a container object. These are combined
 * with Firestore settings for time limit and multiple choice, plus this component's team flag and
 * captain role. The question list is read once, in Awake or on first use of Questions, and keeps
 * holder order. The same list instance is passed to PollsModule.HandleTablePollStarted on every
 * start.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public class TablePollActivity : ActivityWithSettings<TablePollSettingsData>
    {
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
        [SerializeField, PlayerRoleEnum] int _playerRoleCaptain;
        [SerializeField] private bool _isForTeam;
            
        private List<QuestionData> _questions;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            var activityStartId = ActivitiesUtil.GetActivityStartId(ActivityId);
            
            // Goes through the property, so a start that runs before Awake still finds questions.
            var questionsData = Questions;

            // Settings.QuestionTimeLimit is an int and converts implicitly to the float
            // QuestionTimeLimit of QuestionsPollData.
            PollsModule.HandleTablePollStarted(new QuestionsPollData()
            {
                Questions = questionsData,
                ActivityStartId = activityStartId,
                CanSelectMany = Settings.CanSelectMany,
                IsForTeam = _isForTeam,
                PlayerRoleCaptain = _playerRoleCaptain,
                QuestionTimeLimit = Settings.QuestionTimeLimit
            });
        }

        protected override void Awake()
        {
            base.Awake();
            
            if (_questions == null)
            {
                InitData();
            }
        }

        private void InitData()
        {
            _questions = DataHolderUtil.GetAllFrom<QuestionData>(_gameObjectQuestionsContainer, false);
        }
    }
}
