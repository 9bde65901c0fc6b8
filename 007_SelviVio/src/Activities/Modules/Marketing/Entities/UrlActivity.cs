/*
 * While running, listens to a trigger entity and opens the configured URL when it fires, either
 * directly or after a popup. With the popup on and both browsers allowed, a three-button dialog
 * chooses internal, external or cancel; otherwise a confirmation opens the URL in the configured
 * browser. At start the trigger object is subscribed and shown; at finish it is unsubscribed and
 * hidden.
 */
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Entities.Triggered;
using SelviVio.Activities.Modules.Marketing.Model.Data;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using UnityEngine;

namespace SelviVio.Activities.Modules.Marketing.Entities
{
  public class UrlActivity : ActivityWithSettings<UrlSettingsData>
  {
    [SerializeField] private ActionEntity _actionEntity;

    private static readonly string[] ButtonsIds = { "actv.InInternalBrowser", "actv.InExternalBrowser", "Cancel" };

    /// <summary>
    /// An empty popup text id falls back to the default message id.
    /// </summary>
    private string MessageId => string.IsNullOrEmpty(Settings.PopupTextId) ? "actv.OpenSite" : Settings.PopupTextId;

    protected override void StartActivityRunning()
    {
      base.StartActivityRunning();
      _actionEntity.OnTrigger += TriggerHandler;
      _actionEntity.gameObject.SetActive(true);
    }

    protected override void FinishActivityRunning()
    {
      base.FinishActivityRunning();
      _actionEntity.OnTrigger -= TriggerHandler;
      _actionEntity.gameObject.SetActive(false);
    }

    private void TriggerHandler()
    {
      if (Settings.ToShowPopup)
      {
        if (Settings.BrowserKind == Model.Enumerations.BrowserKind.Both)
          Dialog.Show(MessageId, ButtonsIds, SelectedHandler);
        else
          Confirm.Show(MessageId, OpenUrl);
      }
      else
      {
        OpenUrl();
      }
    }

    private void SelectedHandler(int index)
    {
      // Dialog indexes 0 and 1 are cast to BrowserKind, matching the internal and external
      // buttons; index 2, Cancel, does nothing.
      if (index < 2)
        OpenUrlIn((Model.Enumerations.BrowserKind) index);
    }

    private void OpenUrl() => OpenUrlIn(Settings.BrowserKind);

    private void OpenUrlIn(Model.Enumerations.BrowserKind kind)
    {
      // Any kind except Internal, including Both, opens the URL through Application.OpenURL.
      if (kind == Model.Enumerations.BrowserKind.Internal)
        NativeBrowsing.Show(Settings.Url);
      else
        Application.OpenURL(Settings.Url);
    }
  }
}
