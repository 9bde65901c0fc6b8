/*
 * Detail view for one event. Show fills the name, date and description localizers from the event's
 * localization data and then activates the view, and the close button hides it.
 */
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Server.Model.Data;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.Events.Subviews
{
    public class AboutEventSubview : Common.BaseSubview
    {
        [SerializeField] private Button _buttonClose;
        [SerializeField] private BaseTextLocalizer _textName;
        [SerializeField] private BaseTextLocalizer _textDate;
        [SerializeField] private BaseTextLocalizer _textAbout;

        public void Show(EventData eventData)
        {
            BaseTextLocalizer.AddLocalizationAndChangeId(_textName, eventData.NameLocalizations);
            BaseTextLocalizer.AddLocalizationAndChangeId(_textDate, eventData.DateLocalizations);
            BaseTextLocalizer.AddLocalizationAndChangeId(_textAbout, eventData.AboutLocalizations);
            
            gameObject.SetActive(true);
        }

        protected override void Awake()
        {
            base.Awake();
            // Closing only hides the view; the texts stay until the next Show overwrites them.
            _buttonClose.onClick.AddListener(Hide);
        }
    }
}
