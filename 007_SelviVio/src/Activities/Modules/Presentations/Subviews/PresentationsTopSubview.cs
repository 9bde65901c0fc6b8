/*
 * Control panel for the player who runs a presentation. The shared state lives in a
 * UniversalServerActivityData: IntArray[0] is the slide index, StringArray[0] the attached text,
 * FloatArray[0] the auto-play value and Long the activity start id. Button handlers edit that
 * object and send it with CommunicationSystem.SendServerActivity. Incoming server data refreshes
 * the UI only when it matches the current activity and start id. While the pointer toggle is on,
 * Update maps the touch onto the slide area and sends throttled PresentationVolatileData. The
 * panel also lists observed players who hold the WantsAsk role, and it hides itself when the
 * presentation stops being loaded.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Presentations.Components.Items;
using SelviVio.Activities.Modules.Presentations.Model.Data;
using SelviVio.App.Model.Players;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Utils.UnityBased;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Modules.Presentations.Subviews
{
  public class PresentationsTopSubview : BaseTopSubview
  {
    [SerializeField]
    private TMP_Text _textSlideIndex;
    [SerializeField]
    private SlideItem _slideItem;
    [SerializeField]
    private Button _buttonPrev;
    [SerializeField]
    private Button _buttonNext;
    [SerializeField]
    private Button _buttonSend;
    [SerializeField]
    private Toggle _togglePointer;
    [SerializeField]
    private RectTransform _transformPresentation;
    [SerializeField]
    private RectTransform _transformPointer;
    [SerializeField]
    private TMP_InputField _inputField;
    [SerializeField]
    private TMP_InputField _inputFieldAutoPlay;
    [SerializeField]
    private Transform _itemsContainer;
    [SerializeField]
    private AskItem _askItemPrefab;

    /// <summary>
    /// Minimum number of real-time seconds between pointer messages.
    /// </summary>
    [SerializeField]
    private float _pointerIntervalToSend = 0.3f;

    private int _presentationActivityId;
    private long _activityStartId;
    private string[] _slides;
    private UniversalServerActivityData _data;

    /// <summary>
    /// Buffer that GetWorldCorners refills on every pointer frame.
    /// </summary>
    private readonly Vector3[] _worldCorners = new Vector3[4];
    private readonly Pool<AskItem> _pool = new Pool<AskItem>();
    private readonly List<AskItem> _items = new List<AskItem>();

    private float _lastSendPointerTime;

    public void StartWith(int activityId)
    {
      _activityStartId = ActivitiesUtil.GetActivityStartId(activityId);
      _togglePointer.isOn = false;
      _transformPointer.gameObject.SetActive(false);
      _presentationActivityId = activityId;
      _slides = PresentationsModule.GetSlidesOrNull(activityId);
      _data = ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(activityId, DataIds.Universal);
      // Stored data belonging to another activity, or to an earlier run of this one, is reset to
      // slide 0 with empty text and an auto-play value of 0.
      if (_data.ActivityId != activityId || _data.Data.Long != _activityStartId)
      {
        _data.Data.IntArray = new[] { 0 };
        _data.Data.StringArray = new[] { string.Empty };
        _data.Data.FloatArray = new[] { 0f };
        _data.ActivityId = activityId;
        _data.Data.Long = _activityStartId;
      }

      // Activating last means OnEnable, which sends _data, sees the fields set above. If the
      // object is already active, OnEnable does not run again and nothing is sent.
      gameObject.SetActive(true);
    }

    protected override void OnEnable()
    {
      base.OnEnable();
      AddHandlers();
      SendSessionData();
      UpdateAskItems();
    }

    protected override void Update()
    {
      base.Update();
      ProcessPointer();
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      RemoveHandlers();
    }

    private void ProcessPointer()
    {
      if (_transformPointer.gameObject.activeSelf)
      {
        Vector2 pos = InputUtil.TouchPosition;
        _transformPresentation.GetWorldCorners(_worldCorners);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so [0] to [3]
        // spans the width and [0] to [1] the height. InverseLerp clamps the result to 0..1; for
        // example, left 100, right 500 and touch x 300 give 0.5.
        var x = Mathf.InverseLerp(_worldCorners[0].x, _worldCorners[3].x, pos.x);
        var y = Mathf.InverseLerp(_worldCorners[0].y, _worldCorners[1].y, pos.y);
        Rect rect = _transformPresentation.rect;
        var normalized = new Vector2(x, y);
        // Converts the normalized point back into the slide rect's local space, so the pointer
        // follows the touch inside the slide.
        _transformPointer.localPosition = Rect.NormalizedToPoint(rect, normalized);
        // With the default 0.3, frames between sends only move the local pointer;
        // realtimeSinceStartup ignores time scale.
        if (Time.realtimeSinceStartup > _lastSendPointerTime + _pointerIntervalToSend)
        {
          _lastSendPointerTime = Time.realtimeSinceStartup;
          SendVolatileData(true, normalized);
        }
      }
    }

    private void AddHandlers()
    {
      PresentationsModule.OnPresentationStateUpdated += PresentationStateUpdatedHandler;
      ActivitiesModel.DataEvents.AddHandler<UniversalServerActivityData>(PresentationServerHandler);
      UsersModel.DataEvents.AddHandler<PlayerRoleData>(PlayerRoleDataHandler);
      _buttonPrev.onClick.AddListener(PrevClickHandler);
      _buttonNext.onClick.AddListener(NextClickHandler);
      _buttonSend.onClick.AddListener(SendClickHandler);
      _togglePointer.onValueChanged.AddListener(ToggleValueChangedHandler);
    }

    private void RemoveHandlers()
    {
      PresentationsModule.OnPresentationStateUpdated -= PresentationStateUpdatedHandler;
      ActivitiesModel.DataEvents.RemoveHandler<UniversalServerActivityData>(PresentationServerHandler);
      UsersModel.DataEvents.RemoveHandler<PlayerRoleData>(PlayerRoleDataHandler);
      _buttonPrev.onClick.RemoveListener(PrevClickHandler);
      _buttonNext.onClick.RemoveListener(NextClickHandler);
      _buttonSend.onClick.RemoveListener(SendClickHandler);
      _togglePointer.onValueChanged.RemoveListener(ToggleValueChangedHandler);
    }

    private void PresentationServerHandler(UniversalServerActivityData data)
    {
      // Drops updates for other activities or for an earlier start of this one.
      if (data.ActivityId == _presentationActivityId &&
          data.Data.Long == _activityStartId)
      {
        _data = data;
        _inputField.text = _data.Data.StringArray.FirstOrDefault();
        _inputFieldAutoPlay.text = _data.Data.FloatArray.FirstOrDefault().ToString(CultureInfo.CurrentCulture);
        // Shows a 1-based index; IntArray [2] with 10 slides reads "3 / 10".
        _textSlideIndex.text = $"{_data.Data.IntArray.FirstOrDefault() + 1} / {_slides.Length}";
        _slideItem.UpdateSlideView(_slides, _data);
      }
    }

    private void PrevClickHandler()
    {
      // Clamps at the first slide. Changing slides clears the attached text.
      _data.Data.IntArray[0] = Mathf.Max(0, _data.Data.IntArray[0] - 1);
      _data.Data.StringArray[0] = string.Empty;
      SendSessionData();
    }

    private void NextClickHandler()
    {
      // Clamps at the last slide: with 10 slides, index 9 stays 9.
      _data.Data.IntArray[0] = Mathf.Min(_slides.Length - 1, _data.Data.IntArray[0] + 1);
      _data.Data.StringArray[0] = string.Empty;
      SendSessionData();
    }

    private void SendClickHandler()
    {
      _data.Data.StringArray[0] = _inputField.text;
      // float.TryParse uses the current culture, the same one used when showing the value. Text
      // that does not parse becomes 0.
      _data.Data.FloatArray[0] = float.TryParse(_inputFieldAutoPlay.text, out var value) ? value : 0;
      SendSessionData();
    }

    private void ToggleValueChangedHandler(bool value)
    {
      _transformPointer.gameObject.SetActive(value);
      if (!value)
      {
        // Switching off sends one hide message. Switching on only shows the local pointer, and
        // ProcessPointer then starts sending positions.
        SendVolatileData(false, Vector2.zero);
      }
    }

    private void SendSessionData()
    {
      CommunicationSystem.SendServerActivity(_data, null, null);
    }

    private void SendVolatileData(bool toShowPointer, Vector2 position)
    {
      ChatService.SendHiddenPublic(new PresentationVolatileData
      {
        ActivityId = _presentationActivityId,
        ToShowPointer = toShowPointer,
        PointerNormalizedPosition = position
      });
    }

    private void UpdateAskItems()
    {
      // Returns the previous items to the pool, then rebuilds the list from scratch. It runs again
      // on every PlayerRoleData event.
      PoolUtil.InitIfNotYet(_pool, _askItemPrefab, _itemsContainer);
      PoolUtil.DeactivateAndClear(_items, _pool);
      foreach (var id in PlayersModel.GetAllObservedPlayers().
        Where(id => UsersModel.HasPlayerRole(id, PlayerRoleIds.WantsAsk)))
      {
        var item = _pool.CreateOrActivate();
        item.Set(id);
        _items.Add(item);
      }
    }

    private void PlayerRoleDataHandler(PlayerRoleData data)
    {
      UpdateAskItems();
    }

    private void PresentationStateUpdatedHandler()
    {
      // Closes the panel once HandlePresentationFinished has removed this presentation.
      if (!PresentationsModule.IsLoaded(_presentationActivityId))
      {
        Hide();
      }
    }
  }
}
