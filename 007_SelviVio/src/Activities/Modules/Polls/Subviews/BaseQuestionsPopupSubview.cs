/*
 * Runs a timed multi-question poll popup. BaseStart records the poll, works out the player's
 * captain and team flags, and enables the object; OnEnable then shows question 0 and, for team
 * members who are not captain, subscribes to chat data events. Each answer (a button press, the
 * send button or a timeout) appends one AnswersFirestoreData and moves on, and after the last
 * question Finish scores the answers and lets the subclass send or show the result. In team polls
 * the captain drives progress and broadcasts question changes, toggle states and the final answers
 * as hidden chat data, which the other members' popups mirror instead of answering themselves.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Volatile;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Activities.Modules.Polls.Utils;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public abstract class BaseQuestionsPopupSubview : BasePopupSubview
    {
        [SerializeField] protected Transform _transformItemsContainer;
        [SerializeField] protected TextProLocalizer _textQuestion;
        [SerializeField] protected TextProLocalizer _textResult;
        [SerializeField] protected TMP_Text _textTime;
        [SerializeField] protected Button _buttonFinish;
        [SerializeField] protected Button _buttonSend;
        [SerializeField] protected TextAnswerItem _itemPrefab;
        /// <summary>
        /// Shown when a team member without the captain role tries to answer; the popup then stays
        /// on the same question.
        /// </summary>
        [SerializeField] protected string _aboutCaptain = "Остаточну відповідь надає капітан команди";
        
        /// <summary>
        /// Holds one entry per answered question in answer order; CalculateResult pairs entry i
        /// with question i.
        /// </summary>
        protected readonly List<AnswersFirestoreData> AnswersCollection = new List<AnswersFirestoreData>();
         
        private readonly Pool<TextAnswerItem> _pool = new Pool<TextAnswerItem>();
        private readonly List<TextAnswerItem> _items = new List<TextAnswerItem>();
        
        private QuestionsPollData _pollData;
        private bool _isCaptain;
        /// <summary>
        /// True for players who may advance the poll themselves: the captain, or anyone when the
        /// poll is not for a team.
        /// </summary>
        private bool _isCaptainOrNotForTeam;
        /// <summary>
        /// Only a player with this flag broadcasts question changes, toggles and the final answers
        /// to the team.
        /// </summary>
        private bool _isCaptainAndTeam;
        /// <summary>
        /// Players with this flag follow the captain through chat data and are the only ones that
        /// register the data handlers.
        /// </summary>
        private bool _isTeamButNotCaptain;
        private int _currentQuestionIndex;
        private QuestionData _currentQuestion;
        /// <summary>
        /// Realtime moment at which the current question was shown; Update measures the countdown
        /// from it.
        /// </summary>
        private float _lastQuestionTime;
        /// <summary>
        /// Set by Finish so that Update stops the countdown and no timeout fires once results are
        /// reached.
        /// </summary>
        private bool _isFinish;

        /// <summary>
        /// Realtime at BaseStart; subclasses read it to measure how long the poll took.
        /// </summary>
        protected float StartTime { get; private set; }
        protected float ResultScore { get; private set; }
        protected Libs.SerializationLib.Model.Data.Stored.User.UniversalSessionUserData SessionUserData { get; private set; }
        protected abstract bool ToShowResult { get; }
        protected abstract bool ToSendResult { get; }
        protected long ActivityStartId => _pollData.ActivityStartId;

        protected void BaseStart(QuestionsPollData questionsPollData)
        {
            _isFinish = false;
            _pollData = questionsPollData;
            // The three derived flags are set before the object is enabled, because OnEnable and
            // OnDisable read them to register and remove handlers.
            _isCaptain = UsersModel.HasCurrentPlayerRole(_pollData.PlayerRoleCaptain);
            _isCaptainOrNotForTeam = _isCaptain || !_pollData.IsForTeam;
            _isCaptainAndTeam = _isCaptain && _pollData.IsForTeam;
            _isTeamButNotCaptain = _pollData.IsForTeam && !_isCaptain;
            // Clearing here keeps answers from an earlier run out of the new score.
            AnswersCollection.Clear();
            StartTime = Time.realtimeSinceStartup;

            if (_buttonFinish != null)
            {
                _buttonFinish.gameObject.SetActive(false);
            }

            if (_buttonSend != null)
            {
                _buttonSend.gameObject.SetActive(_pollData.CanSelectMany);
            }

            if (_textResult != null)
            {
                _textResult.ResetText();
            }

            if (_textTime != null)
            {
                _textTime.text = string.Empty;
            }
            
            SessionUserData = UsersModel.CurrentUniversalSession;

            // The popup opens when the session record holds a different activity start id, or when
            // the id is zero. A session already stamped with this id, as DiagramPollPopupSubview
            // writes after sending, keeps it closed; enabling runs OnEnable, which starts question
            // 0.
            if (ActivityStartId != UsersModel.CurrentUniversalSession.Data.Long || ActivityStartId == 0)
            {
                gameObject.SetActive(true);
            }
        }
        
        protected override void Awake()
        {
            // The pool builds answer items from the prefab under the container; Awake runs before
            // the first OnEnable, so the pool is ready when question 0 is built.
            _pool.Init(_itemPrefab, _transformItemsContainer);

            if (_buttonSend != null)
            {
                _buttonSend.onClick.AddListener(SendClickHandler);
            }
            
            if (_buttonFinish != null)
            {
                // The finish button only closes the popup; it is shown by ShowResult.
                _buttonFinish.onClick.AddListener(Hide);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AddDataHandlersIfNeed();
            // Starts at question 0 without the captain check; with an empty question list this
            // goes straight to Finish.
            GoQuestionOrFinish(0, false);
        }

        protected override void Update()
        {
            if (!_isCaptain && _pollData.IsForTeam)
            {
                base.Update();
            }

            var questionTimeLimit = _pollData.QuestionTimeLimit;
            
            if (_textTime != null && questionTimeLimit > 0 && !_isFinish)
            {
                // Remaining time is the limit plus the question's start time minus now, clamped at
                // 0; for example, a limit of 30 with the question shown at 100 gives 10 seconds
                // left at 120.
                var secondsLeft = Mathf.Max(0, questionTimeLimit + _lastQuestionTime - Time.realtimeSinceStartup);
                _textTime.text = StringUtil.GetTimeMmSs(secondsLeft);

                // Only players allowed to advance act on the timeout; team members wait for the
                // captain's question or finish data.
                if (secondsLeft <= 0 && _isCaptainOrNotForTeam)
                {
                    GoNextWithoutAnswers();
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveDataHandlersIfNeed();
        }

        /// <summary>
        /// Empty hook, called from Finish only when ToSendResult is true.
        /// </summary>
        protected virtual void SendResult()
        {
            
        }
        
        /// <summary>
        /// Puts the popup in its result state: it clears the question and time texts, hides the
        /// send button and shows the finish button, whose click hides the popup.
        /// </summary>
        protected virtual void ShowResult()
        {
            if (_textQuestion != null)
            {
                _textQuestion.ResetText();
            }
            
            if (_buttonSend != null)
            {
                _buttonSend.gameObject.SetActive(false);
            }
            
            if (_buttonFinish != null)
            {
                _buttonFinish.gameObject.SetActive(true);
            }
            
            if (_textTime != null)
            {
                _textTime.text = string.Empty;
            }
        }

        private void AddDataHandlersIfNeed()
        {
            // Registration and removal both test this flag, so the flag must keep the same value
            // while the object is enabled, or handlers would stay registered.
            if (_isTeamButNotCaptain)
            {
                ChatService.DataEvents.AddHandler<FinishAnswersVolatileData>(FinishVolatileHandler);
                ChatService.DataEvents.AddHandler<GoQuestionVolatileData>(GoQuestionVolatileHandler);
                ChatService.DataEvents.AddHandler<TogglesVolatileData>(TogglesVolatileHandler);
            }
        }
        
        private void RemoveDataHandlersIfNeed()
        {
            if (_isTeamButNotCaptain)
            {
                ChatService.DataEvents.RemoveHandler<FinishAnswersVolatileData>(FinishVolatileHandler);
                ChatService.DataEvents.RemoveHandler<GoQuestionVolatileData>(GoQuestionVolatileHandler);
                ChatService.DataEvents.RemoveHandler<TogglesVolatileData>(TogglesVolatileHandler);
            }
        }

        /// <summary>
        /// Replaces the local answers with the captain's list, so this member's score comes from
        /// the captain's choices.
        /// </summary>
        private void FinishVolatileHandler(FinishAnswersVolatileData data)
        {
            AnswersCollection.Clear();
            AnswersCollection.AddRange(data.AnswersCollection);
            Finish();
        }
        
        private void GoQuestionVolatileHandler(GoQuestionVolatileData data)
        {
            if (!IsQuestionIndexInRange(data.QuestionIndex))
            {
                return;
            }

            GoQuestion(data.QuestionIndex);
        }
        
        private void TogglesVolatileHandler(TogglesVolatileData data)
        {
            if (!IsQuestionIndexInRange(data.QuestionIndex))
            {
                return;
            }

            // Moves to the captain's question first so the toggle states apply to that question's
            // items.
            if (data.QuestionIndex != _currentQuestionIndex)
            {
                GoQuestion(data.QuestionIndex);
            }
            
            // Only as many items as both sides have are set, so a length mismatch never indexes
            // past either list.
            var MinItemsOrToggleValues = Mathf.Min(_items.Count, data.ToggleValues.Length);
            for (int i = 0; i < MinItemsOrToggleValues; i++)
            {
                _items[i].SetToggleState(data.ToggleValues[i]);
            }
        }

        private bool IsQuestionIndexInRange(int index)
        {
            return index >= 0 && index < _pollData.Questions.Count;
        }

        /// <summary>
        /// Records an empty answer set for the timed-out question: params with no arguments passes
        /// an empty array, which scores 0.
        /// </summary>
        private void GoNextWithoutAnswers()
        {
            HandleAnswers();
        }

        /// <summary>
        /// checkForCaptain is true when the player answers, and then a team member without the
        /// captain role only sees the message while the index stays put. An index equal to the
        /// question count means the last question was answered.
        /// </summary>
        private void GoQuestionOrFinish(int index, bool checkForCaptain)
        {
            if (checkForCaptain && !_isCaptainOrNotForTeam)
            {
                Message.Show(_aboutCaptain, "cmn.Ok");
            }
            else if (index < _pollData.Questions.Count)
            {
                GoQuestion(index);
            }
            else
            {
                Finish();
            }
        }
        
        /// <summary>
        /// Restarts the question timer, shows the question text and rebuilds the answer items
        /// through PollsSubviewUtil, interactive only for players who may advance. Followers also
        /// reach here from the chat handler, but their flag keeps them from broadcasting the index
        /// back.
        /// </summary>
        private void GoQuestion(int index)
        {
            _lastQuestionTime = Time.realtimeSinceStartup;
            _currentQuestionIndex = index;
            _currentQuestion = _pollData.Questions[_currentQuestionIndex];
            _textQuestion.ChangeId(_currentQuestion._question);
            var strings = _currentQuestion._answers;
            var canSelectMany = _pollData.CanSelectMany;
            var canInteract = _isCaptainOrNotForTeam;
            PollsSubviewUtil.RecreateItems(_items, _pool, strings, canSelectMany, canInteract, ButtonHandler, ToggleHandler);
            SendGoQuestionVolatileIfNeed();
        }

        private void ButtonHandler(int answerIndex)
        {
            HandleAnswers(answerIndex);
        }
        
        /// <summary>
        /// Each toggle change made by the captain broadcasts all toggle states of the current
        /// question.
        /// </summary>
        private void ToggleHandler()
        {
            if (_isCaptainAndTeam)
            {
                SendTogglesVolatile();
            }
        }
        
        private void SendGoQuestionVolatileIfNeed()
        {
            if (_isCaptainAndTeam)
            {
                SendGoQuestionVolatile();
            }
        }
        
        private void SendClickHandler()
        {
            // Collects the Index of every item switched on, in item order; with none on, an empty
            // answer is recorded.
            var answers = _items.FindAll(i => i.IsOn).ConvertAll(i => i.Index);
            HandleAnswers(answers.ToArray());
        }

        /// <summary>
        /// Appends the answer for the current question before trying the next index; the captain
        /// check in GoQuestionOrFinish comes after the append.
        /// </summary>
        private void HandleAnswers(params int[] answers)
        {
            AnswersCollection.Add(new AnswersFirestoreData
            {
                Answers = answers
            });

            GoQuestionOrFinish(_currentQuestionIndex + 1, true);
        }

        /// <summary>
        /// Items go back to the pool, then the score is computed before SendResult and ShowResult
        /// read ResultScore, and finally the captain broadcasts the answer list so team members
        /// finish with the same answers.
        /// </summary>
        private void Finish()
        {
            _isFinish = true;
            PoolUtil.DeactivateAndClear(_items, _pool);
            ResultScore = CalculateResult();
            SendResultIfNeed();
            ShowResultOrHide();
            SendVolatileFinishIfNeed();
        }
        
        private void SendResultIfNeed()
        {
            if (ToSendResult)
            {
                SendResult();
            }
        }
        
        private void ShowResultOrHide()
        {
            if (ToShowResult)
            {
                ShowResult();
            }
            else
            {
                Hide();
            }
        }
        
        private void SendVolatileFinishIfNeed()
        {
            if (_isCaptainAndTeam)
            {
                SendVolatileFinish();
            }
        }
        
        /// <summary>
        /// Scores each question as max(0, selected answers found in _rightAnswers minus selected
        /// answers not in it) times _score; rightAnswersCount holds that second count. For example,
        /// with right answers {1,2} and score 5, selecting {1,3} gives 1-1=0 and selecting {1,2}
        /// gives 2*5=10. Entries past either list's end are skipped.
        /// </summary>
        private float CalculateResult()
        {
            float result = 0;
            var questions = _pollData.Questions;
            var minQuestionsOrCollectionCount = Mathf.Min(questions.Count, AnswersCollection.Count);
            for (var i = 0; i < minQuestionsOrCollectionCount; i++)
            {
                var question = questions[i];
                var score = question._score;
                var rightAnswersList = question._rightAnswers;
                var selectedAndRightAnswers = AnswersCollection[i].Answers;
                int selectedAndRightCount = System.Array.FindAll(selectedAndRightAnswers, rightAnswersList.Contains).Length;
                var rightAnswersCount = selectedAndRightAnswers.Length - selectedAndRightCount;
                var questionResultAdd = Mathf.Max(0, selectedAndRightCount - rightAnswersCount) * score;
                result += questionResultAdd;
            }

            return result;
        }
        
        private void SendTogglesVolatile()
        {
            // Toggle states are sent in item order, which matches the index loop in
            // TogglesVolatileHandler.
            bool[] volatileData = _items.ConvertAll(i => i.IsOn).ToArray();
            ChatService.SendHiddenPublic(new TogglesVolatileData
            {
                QuestionIndex = _currentQuestionIndex,
                ToggleValues = volatileData
            });
        }

        private void SendGoQuestionVolatile()
        {
            ChatService.SendHiddenPublic(new GoQuestionVolatileData
            {
                QuestionIndex = _currentQuestionIndex
            });
        }

        private void SendVolatileFinish()
        {
            // The current AnswersCollection list is passed as the payload.
            ChatService.SendHiddenPublic(new FinishAnswersVolatileData
            {
                AnswersCollection = AnswersCollection,              
            });
        }
    }
}
