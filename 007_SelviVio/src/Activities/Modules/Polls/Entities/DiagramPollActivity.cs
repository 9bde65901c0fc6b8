/*
 * Starts a diagram poll from Firestore-backed settings. When the activity begins running, it turns
 * the configured question and answers into a single QuestionData. It then adds this component's
 * captain role and team flag and passes the bundle to PollsModule.HandleDiagramPollStarted.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public class DiagramPollActivity : ActivityWithSettings<DiagramPollSettingsData>
    {
        /// <summary>
        /// Role value picked in the inspector through PlayerRoleEnum; it stays 0 unless changed
        /// there.
        /// </summary>
        [SerializeField] [PlayerRoleEnum] private int _playerRoleCaptain = 0;
        
        [SerializeField] private bool _isForTeam;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            
            var activityStartId = ActivitiesUtil.GetActivityStartId(ActivityId);
            
            // Answers is copied into a new list, so edits to the poll's list leave
            // Settings.Answers untouched; _rightAnswers and _score keep their QuestionData
            // defaults (empty list, 1).
            var questionData = new QuestionData()
            {
                _question = Settings.Question,
                _answers = new List<string>(Settings.Answers)
            };
            
            PollsModule.HandleDiagramPollStarted(new QuestionsPollData()
            {
                Questions = new List<QuestionData>(){questionData},
                ActivityStartId = activityStartId,
                CanSelectMany = Settings.CanSelectMany,
                IsForTeam = _isForTeam,
                PlayerRoleCaptain = _playerRoleCaptain,
                QuestionTimeLimit = Settings.QuestionTimeLimit
            });
        }
    }
}
