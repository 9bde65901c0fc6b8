/*
 * Popup for a pictures poll. StartWith stores the data, hides the OK button, sets the question,
 * clears the result and then activates the object. Activation triggers OnEnable, which returns old
 * items to the pool and builds one item per picture answer from the stored data. Picking a picture
 * disables the other items, shows that answer's result and reveals OK, which hides the popup.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Patterns.Pool;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class PicturesPollPopupSubview : BasePopupSubview
    {
        [SerializeField] private Transform _transformItemsContainer;
        [SerializeField] private TextProLocalizer _textQuestion;
        [SerializeField] private TextProLocalizer _textResult;
        [SerializeField] private Button _buttonOk;
        
        [SerializeField] private PictureAnswerItem _itemPrefab;
        
        private readonly Pool<PictureAnswerItem> _pool = new Pool<PictureAnswerItem>();
        private readonly List<PictureAnswerItem> _items = new List<PictureAnswerItem>();

        private PicturesPollData _data;

        public void StartWith(PicturesPollData data)
        {
            // Must be set before activation, because OnEnable reads _data to rebuild the items;
            // activating an object that is already active does not rerun OnEnable.
            _data = data;

            _buttonOk.gameObject.SetActive(false);
            
            _textQuestion.ChangeId(_data._question);
            _textResult.ResetText();

            gameObject.SetActive(true);
        }

        protected override void Awake()
        {
            _pool.Init(_itemPrefab, _transformItemsContainer);
            
            _buttonOk.onClick.AddListener(Hide);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            RecreateItems();
        }

        /// <summary>
        /// Empty override, so no base Update logic runs for this popup.
        /// </summary>
        protected override void Update() { }

        private void RecreateItems()
        {
            PoolUtil.DeactivateAndClear(_items, _pool);

            for (var i = 0; i < _data._pictureAnswers.Count; i++)
            {
                AddItem(_data._pictureAnswers[i], i);
            }
        }

        private void AddItem(PicturesPollData.PictureAnswer pictureAnswer, int index)
        {
            var item = _pool.CreateOrActivate();
            // Moving each item to the end keeps the on-screen order equal to the answer order.
            item.transform.SetAsLastSibling();
            item.Set(pictureAnswer._sprite, Color.white, index, AnswerSelectedHandler);
            _items.Add(item);
        }

        private void AnswerSelectedHandler(int index)
        {
            // Only the other items lose interaction; the index passed in equals the chosen item's
            // position in _pictureAnswers.
            _items.FindAll(i => i.Index != index).ForEach(i => i.TurnOffInteract());
            _textResult.ChangeId(_data._pictureAnswers[index]._result);
            _buttonOk.gameObject.SetActive(true);
        }
    }
}
