/*
 * Starts a matrix poll whose questions and result mappings come from DataHolder components under
 * two container objects. The poll data is built once, on Awake or on first use of Data, and that
 * instance is reused. Each activity start only stamps it with the current start id before passing
 * it to PollsModule.StartMatrixPoll.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public sealed class MatrixPollActivity : ActivityWithoutSettings
    {
        [SerializeField] private GameObject _gameObjectQuestionsContainer;
        [SerializeField] private GameObject _gameObjectMatrixResultsContainer;
        /// <summary>
        /// Passed by reference as Results, so the poll data and this serialized list are the same
        /// instance.
        /// </summary>
        [SerializeField] private List<string> _results = new List<string>();

        private MatrixQuestionsPollData _data;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            // Written on the shared instance, so each start replaces the id held by the object
            // passed on earlier.
            Data.ActivityStartId = ActivitiesUtil.GetActivityStartId(ActivityId);
            PollsModule.StartMatrixPoll(Data);
        }

        private void Awake()
        {
            if (_data == null)
            {
                InitData();
            }
        }

        private void InitData()
        {
            _data = new MatrixQuestionsPollData
            {
                Questions = DataHolderUtil.GetAllFrom<QuestionData>(_gameObjectQuestionsContainer, false),
                MatrixResults = DataHolderUtil.GetAllFrom<MatrixResultData>(_gameObjectMatrixResultsContainer, false),
                Results = _results
            };
        }

        private MatrixQuestionsPollData Data
        {
            get
            {
                if (_data == null)
                {
                    InitData();
                }

                return _data;
            }
        }
    }

}
