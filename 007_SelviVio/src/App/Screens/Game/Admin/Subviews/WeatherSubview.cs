/*
 * Sends weather settings to the server. On click it fills the shared WeatherData with the current
 * server time plus the typed start hour and speed, then sends it.
 */
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Admin.Subviews
{
    public class WeatherSubview : BaseAdminSubview
    {
        [SerializeField]
        private InputField _inputFieldStartHour;
        [SerializeField]
        private InputField _inputFieldSpeed;
        [SerializeField]
        private Button _buttonSend;
        
        protected override void Awake()
        {
            base.Awake();
            _buttonSend.onClick.AddListener(SendClickHandler);
        }

        private void SendClickHandler()
        {
            var data = SharedModel.GetOrInitServer<WeatherData>(ServerSharedDataAttributeType.WeatherSettings);
            data.ServerTime = ServerService.GetServerTime();
            // An empty or non-numeric field makes float.Parse throw before anything is sent, with
            // ServerTime already updated on the shared data.
            data.StartHour = float.Parse(_inputFieldStartHour.text);
            data.Speed = float.Parse(_inputFieldSpeed.text);
            SetStateAsSending();
            CommunicationSystem.SendServerShared(data, SetStateAsSent);
        }
    }
}
