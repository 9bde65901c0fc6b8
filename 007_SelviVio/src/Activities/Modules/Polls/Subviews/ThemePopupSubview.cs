/*
 * Popup showing a theme: StartWith puts the title and theme into their localizers as ids and
 * activates the object, and OK hides it.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Activities.Modules.Polls.Subviews
{
    public class ThemePopupSubview : BasePopupSubview
    {
        [SerializeField] protected TextProLocalizer _textTitle;
        [SerializeField] protected TextProLocalizer _textTheme;
        [SerializeField] private Button _buttonOk;

        public void StartWith(ThemeData themeData)
        {
            _textTitle.ChangeId(themeData.Title);
            _textTheme.ChangeId(themeData.Theme);
            gameObject.SetActive(true);
        }

        protected override void Awake()
        {
            // The listener is added once per Awake, so OK hides the popup however many times
            // StartWith reopens it.
            _buttonOk.onClick.AddListener(Hide);
        }
    }
}
