/*
 * Settings item for a URL activity. Send copies the URL, popup text id, browser dropdown index and
 * popup toggle from the UI into Data, then sends it to the server. SetUiFromData copies the same
 * four values back into the UI. The dropdown's selected index is stored directly as Browser.
 */
using SelviVio.Activities.Modules.Marketing.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Activities.Modules.Marketing.Components.Items
{
  public class UrlSettingsItem : BaseSettingsItem<UrlSettingsData>
  {
    [SerializeField] private TMP_Dropdown _dropdownBrowser;
    [SerializeField] protected TMP_InputField _inputUrl;
    [SerializeField] protected TMP_InputField _inputPopupTextId;
    [SerializeField] protected Toggle _toggleToShowPopup;

    protected override void Send(Action onSuccess)
    {
      Data.Url = _inputUrl.text;
      Data.PopupTextId = _inputPopupTextId.text;
      Data.Browser = _dropdownBrowser.value;
      Data.ToShowPopup = _toggleToShowPopup.isOn;

      CommunicationSystem.SendServerActivity(Data, onSuccess);
    }

    protected override void SetUiFromData()
    {
      _inputUrl.text = Data.Url;
      _inputPopupTextId.text = Data.PopupTextId;
      _dropdownBrowser.value = Data.Browser;
      _toggleToShowPopup.isOn = Data.ToShowPopup;
    }
  }
}
