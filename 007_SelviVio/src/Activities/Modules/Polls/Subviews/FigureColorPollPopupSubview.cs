/*
 * Two-step team choice popup: the player picks a figure from the poll's sprites, then a color from
 * its colors, and the pair is stored as figure index and color index in the session user data and
 * sent to nearby rooms. Only the captain can choose; every other player subscribes to chat data,
 * follows the captain to the color step and, on the captain's final choice, sends the same pair
 * and hides. StartWith sets the data and role before enabling, because OnEnable reads them to
 * register handlers and build the first step.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Volatile;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class FigureColorPollPopupSubview : BasePopupSubview
    {
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private TextProLocalizer _textQuestion;
        [SerializeField] private PictureAnswerItem _itemPrefab;
        [SerializeField] private string _aboutCaptain = "Остаточну відповідь надає капітан команди";
        /// <summary>
        /// Texts for step 0 (figure) and step 1 (color); GoQuestion and GoQuestionVolatileHandler
        /// index this array by step.
        /// </summary>
        [SerializeField] private string[] _questions = { "Оберіть фігуру", "Оберіть кольор" };
        
        private readonly Pool<PictureAnswerItem> _pool = new Pool<PictureAnswerItem>();
        private readonly List<PictureAnswerItem> _items = new List<PictureAnswerItem>();
        private FigureColorPollData _figureColorPollData;
        private bool _isCaptain;
        private int _currentQuestionIndex;
        private int _figureIndex;
        private int _colorIndex;
        private UniversalSessionUserData _userData;

        public void StartWith(FigureColorPollData data)
        {
            _figureColorPollData = data;
            _isCaptain = UsersModel.HasCurrentPlayerRole(data.PlayerRoleCaptain);
            _userData = UsersModel.CurrentUniversalSession;
            // Skips opening when the session record already carries this activity start id, which
            // SendResult writes.
            if (_userData.Data.Long != data.ActivityStartId)
            {
                gameObject.SetActive(true);
            }
        }

        protected override void Awake()
        {
            _pool.Init(_itemPrefab, _transformItemsContainer);
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            AddDataHandlersIfNeed();
            GoQuestion(0);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveDataHandlersIfNeed();
        }
        
        protected override void Update()
        {
            if (!_isCaptain)
            {
                base.Update();
            }
        }

        private void AddDataHandlersIfNeed()
        {
            // The same role flag is tested again on disable, so it must not change while the
            // object is enabled.
            if (!_isCaptain)
            {
                ChatService.DataEvents.AddHandler<FigureColorVolatileData>(FigureColorVolatileHandler);
                ChatService.DataEvents.AddHandler<GoQuestionVolatileData>(GoQuestionVolatileHandler);
            }
        }
        
        private void RemoveDataHandlersIfNeed()
        {
            if (!_isCaptain)
            {
                ChatService.DataEvents.RemoveHandler<FigureColorVolatileData>(FigureColorVolatileHandler);
                ChatService.DataEvents.RemoveHandler<GoQuestionVolatileData>(GoQuestionVolatileHandler);
            }
        }

        /// <summary>
        /// Step 0 builds one white-tinted item per sprite and step 1 builds one item per color with
        /// no sprite. Old items go back to the pool first, and SetAsLastSibling keeps the new ones
        /// in index order.
        /// </summary>
        private void GoQuestion(int questionIndex)
        {
            _currentQuestionIndex = questionIndex;
            _textQuestion.ChangeId(_questions[questionIndex]);
            PoolUtil.DeactivateAndClear(_items, _pool);
            var sprites = _figureColorPollData.Sprites;
            var colors = _figureColorPollData.Colors;
            var count = questionIndex == 0 ? sprites.Count : colors.Count;

            for (int i = 0; i < count; i++)
            {
                var item = _pool.CreateOrActivate();
                var sprite = questionIndex == 0 ? sprites[i] : null;
                var color = questionIndex == 0 ? Color.white : colors[i];
                item.transform.SetAsLastSibling();
                item.Set(sprite, color, i, AnswerSelectedHandler);
                _items.Add(item);
            }
        }

        /// <summary>
        /// Non-captains only get the message. For the captain, each step broadcasts first and then
        /// acts locally, so followers receive the step change or the final pair from the same
        /// click.
        /// </summary>
        private void AnswerSelectedHandler(int index)
        {
            if (!_isCaptain)
            {
                Message.Show(_aboutCaptain, "cmn.Ok");
            }
            else if (_currentQuestionIndex == 0)
            {
                _figureIndex = index;
                // Followers switch to the color step when this arrives.
                ChatService.SendHiddenPublic(new GoQuestionVolatileData
                {
                    QuestionIndex = 1
                });
                GoQuestion(1);
            }
            else
            {
                _colorIndex = index;
                ChatService.SendHiddenPublic(new FigureColorVolatileData
                {
                    FigureIndex = _figureIndex,
                    ColorIndex = _colorIndex
                });
                SendAndHide();
            }
        }

        /// <summary>
        /// Followers take the captain's pair and send it as their own result, so every player's
        /// session data records the team choice.
        /// </summary>
        private void FigureColorVolatileHandler(FigureColorVolatileData data)
        {
            _figureIndex = data.FigureIndex;
            _colorIndex = data.ColorIndex;
            SendAndHide();
        }
        
        private void GoQuestionVolatileHandler(GoQuestionVolatileData data)
        {
            // Only step indexes inside _questions are accepted; any other index is ignored.
            if (data.QuestionIndex < 0 || data.QuestionIndex >= _questions.Length)
            {
                return;
            }

            GoQuestion(data.QuestionIndex);
        }
        
        private void SendAndHide()
        {
            SendResult();
            Hide();
        }

        private void SendResult()
        {
            // Writing ActivityStartId into Long stops StartWith from reopening this popup for the
            // same activity start.
            _userData.Data.Long = _figureColorPollData.ActivityStartId;
            _userData.Data.IntArray = new [] { _figureIndex, _colorIndex };
            CommunicationSystem.SendSessionUser(_userData, VolatileLevel.NearbyRooms, 0);
        }
    }
}
