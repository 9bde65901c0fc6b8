/*
 * Shows one inventory item of this activity and lets the player apply it. On enable it fetches the
 * item's read-only data. Each frame it redraws the count text and two progress circles, writing to
 * the UI only when a value changed. Applying is triggered by the button or, when _useUserAction is
 * set, by the input module's user action, and only happens while the item can be applied.
 */
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Libs.InputLib.Modules.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using PrinoNo.UILib.Components.Graphics;

namespace SelviVio.Activities.Components.Items
{
	public class InventoryItem : BaseActivityComponent
    {
        [SerializeField] private int                _itemId;
        [SerializeField] private BaseCircleGraphic  _circleProductionProgress;
        [SerializeField] private BaseCircleGraphic  _circleCanApplyProgress;
        [SerializeField] private TextMeshProUGUI    _textCurrentNum;
        [SerializeField] private Button             _buttonApply;
        [SerializeField] private GameObject         _gameObjectNumContainer;
        
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("_useNonRayGazeTrigger")]
        [SerializeField] private bool               _useUserAction;

        private IInventoryItemReadonly _itemData;

        /// <summary>
        /// Starting at int.MinValue makes the first Update write the text, unless the count itself
        /// is int.MinValue.
        /// </summary>
        private int _lastCurrentNum = int.MinValue;
        private int _lastProductionAngle;
        private int _lastCanApplyAngle;

        private void OnEnable()
        {
            InitValues();
            InitNumContainerState();
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void Update()
        {
            // Polls _itemData every frame, so OnEnable must have fetched it first.
            UpdateCurrentNumIfNeed();
            UpdateProgressIfNeed(_circleProductionProgress, _itemData.ProductionProgress, ref _lastProductionAngle);
            UpdateProgressIfNeed(_circleCanApplyProgress,   _itemData.CanApplyProgress,   ref _lastCanApplyAngle);
        }
        
        // Private Methods

        private void InitValues()
        {
            _itemData = Activities.Model.InventoryModel.GetInventoryItem(ActivityId, _itemId);

            // Seeding from the circles' current fill skips a redundant write when the progress
            // already matches.
            _lastProductionAngle = (int)_circleProductionProgress.AngleFill;
            _lastCanApplyAngle   = (int)_circleCanApplyProgress.AngleFill;
        }

        private void InitNumContainerState()
        {
            // The count is shown only when MaxNum exceeds 1.
            _gameObjectNumContainer.SetActive(_itemData.MaxNum > 1);
        }

        private void AddHandlers()
        {
            _buttonApply.onClick.AddListener(HandleClickOrUserAction);

            if (_useUserAction)
                InputModule.OnUserActionChanged += UserActionHandler;
        }

        private void RemoveHandlers()
        {
            _buttonApply.onClick.RemoveListener(HandleClickOrUserAction);

            if (_useUserAction)
                InputModule.OnUserActionChanged -= UserActionHandler;
        }

        private void UpdateCurrentNumIfNeed()
        {
            var currentNum = _itemData.CurrentNum;

            if (currentNum != _lastCurrentNum)
            {
                _textCurrentNum.text = currentNum.ToString();
                _lastCurrentNum      = currentNum;
            }
        }

        private void UserActionHandler()
        {
            // The event fires on any change, so this acts only while some user action is active.
            if (InputModule.IsAnyUserAction)
                HandleClickOrUserAction();
        }

        private void HandleClickOrUserAction()
        {
            if (_itemData.CanApply)
                Activities.Model.InventoryModel.ApplyInventoryItem(ActivityId, _itemId);
        }

        private static void UpdateProgressIfNeed(BaseCircleGraphic circle, float progress, ref int lastAngle)
        {
            // Progress maps to whole degrees: 0.5 gives 180, and 0.4999 truncates to 179.
            var progressAngle = (int)(progress * 360);
                
            if (progressAngle != lastAngle)
            {
                circle.AngleFill = progressAngle;
                lastAngle        = progressAngle;
            }
        }
	}
}
