/*
 * Edits the shared event settings from an admin panel. Show copies each field of
 * SharedModel.EventSettings into the inputs and the toggle. The send button parses them back into
 * that same object and sends it with CommunicationSystem.SendServerShared. The base class's
 * sending and sent states bracket the request: sending is set before the call, and sent is set by
 * the callback. Floats are written and read with the invariant culture, so a value such as 0.5
 * keeps its dot whatever the device locale is.
 */
using System.Globalization;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using static SelviVio.Core.Model.Shared.SharedModel;

namespace SelviVio.App.Screens.Game.Admin.Subviews
{
    public class EventSettingsSubview : BaseAdminSubview
    {
        [SerializeField]
        Button _buttonSend;
        [SerializeField]
        InputField _inputFieldEventVersion;
        [SerializeField]
        InputField _inputFieldUserPingDataInterval;
        [SerializeField]
        InputField _inputFieldMinSearchLength;
        [SerializeField]
        InputField _inputFieldMaxPhotonObserverInterval;
        [SerializeField]
        InputField _inputFieldKeepConnectionInterval;
        [SerializeField]
        InputField _inputFieldDelayBeforeSwitchRoomAndChannels;
        [SerializeField]
        private InputField _inputFieldRequestServerDataInterval;
        [SerializeField]
        InputField _inputFieldMaxPlayers;
        [SerializeField]
        Toggle _toggleUseNearbyRooms;
        
        /// <summary>
        /// Each access re-reads SharedModel.EventSettings. SendClickHandler assigns fields on the
        /// returned object, so those values change on the client before the server has answered.
        /// </summary>
        static EventSettingsData EventSettings => SharedModel.EventSettings;
        
        public override void Show()
        {
            base.Show();
            _inputFieldEventVersion.text = EventSettings.EventVersion.ToString();
            _inputFieldUserPingDataInterval.text = EventSettings.UserPingDataInterval.ToString(CultureInfo.InvariantCulture);
            _inputFieldMinSearchLength.text = EventSettings.MinSearchLength.ToString();
            _inputFieldMaxPhotonObserverInterval.text = EventSettings.MaxPhotonObserverInterval.ToString(CultureInfo.InvariantCulture);
            _inputFieldKeepConnectionInterval.text = EventSettings.KeepConnectionInterval.ToString(CultureInfo.InvariantCulture);
            _inputFieldDelayBeforeSwitchRoomAndChannels.text = EventSettings.DelayBeforeSwitchRoomAndChannels.ToString(CultureInfo.InvariantCulture);
            _inputFieldRequestServerDataInterval.text = EventSettings.RequestServerDataInterval.ToString(CultureInfo.InvariantCulture);
            _inputFieldMaxPlayers.text = EventSettings.MaxPlayers.ToString();
            _toggleUseNearbyRooms.isOn = EventSettings.UseNearbyRooms;
        }

        protected override void Awake()
        {
            base.Awake();
            _buttonSend.onClick.AddListener(SendClickHandler);

            // Fills the version from the start event data when the object wakes. Show later
            // overwrites this field with EventSettings.EventVersion.
            _inputFieldEventVersion.text = SharedModel.StartEventData._eventVersion.ToString();
        }

        private void SendClickHandler()
        {
            // Fields are parsed in this order and assigned directly to the shared object. An empty
            // or non-numeric input makes Parse throw, which leaves the earlier fields already
            // changed and sends nothing.
            EventSettings.EventVersion = int.Parse(_inputFieldEventVersion.text);
            EventSettings.UserPingDataInterval = float.Parse(_inputFieldUserPingDataInterval.text, CultureInfo.InvariantCulture);
            EventSettings.MinSearchLength = int.Parse(_inputFieldMinSearchLength.text);
            EventSettings.MaxPhotonObserverInterval = float.Parse(_inputFieldMaxPhotonObserverInterval.text, CultureInfo.InvariantCulture);
            EventSettings.KeepConnectionInterval= float.Parse(_inputFieldKeepConnectionInterval.text, CultureInfo.InvariantCulture);
            EventSettings.DelayBeforeSwitchRoomAndChannels = float.Parse(_inputFieldDelayBeforeSwitchRoomAndChannels.text, CultureInfo.InvariantCulture);
            EventSettings.RequestServerDataInterval = float.Parse(_inputFieldRequestServerDataInterval.text, CultureInfo.InvariantCulture);
            EventSettings.MaxPlayers = int.Parse(_inputFieldMaxPlayers.text);
            EventSettings.UseNearbyRooms = _toggleUseNearbyRooms.isOn;
            
            // If SendServerShared invokes its callback synchronously, this order still leaves the
            // view in the sent state.
            SetStateAsSending();
            CommunicationSystem.SendServerShared(EventSettings, SetStateAsSent);
        }
    }
}
