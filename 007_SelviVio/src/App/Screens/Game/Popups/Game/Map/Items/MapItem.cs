/*
 * A clickable map marker that passes its location id to a callback when its button is pressed.
 * InitWith sets the id from location data, shows the item, stores the handler and sets the
 * localized name. Markers inside a custom map prefab are only given a handler through InitHandler
 * and keep their serialized id.
 */
using System;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Core.Modules.Navigation.Model.EnumAttributes;
using PrinoNo.EnumLib.Model.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Popups.Game.Map.Items
{
    public class MapItem : MonoBehaviour, IWithEnumAttributes
    {
        [LocationEnum] public int _locationId = 1;

        [SerializeField] private Button _button;
        [SerializeField] private TextProLocalizer _textTip;

        private Action<int> _onClicked;

        public void InitWith(LocationData locationData, Action<int> onClicked)
        {
            _locationId = locationData._locationId;
            
            gameObject.SetActive(true);
            
            InitHandler(onClicked);
            
            UpdateView(locationData);
        }

        public void InitHandler(Action<int> onClicked)
        {
            _onClicked = onClicked;
        }

        private void Awake()
        {
            _button.onClick.AddListener(ClickHandler);
        }

        private void UpdateView(LocationData locationData)
        {
            _textTip.ChangeId(locationData._nameOnMapLocalizationId);
        }

        private void ClickHandler()
        {
            // Does nothing if no handler has been set yet.
            _onClicked?.Invoke(_locationId);
        }
    }
}
