/*
 * Base for poll result views. On enable it finds the running activity of type TGame, loads its
 * start id and settings, hides the container and schedules it to appear once the activity's
 * DelayBefore has passed, plus a small offset. Update checks the scheduled time and, once it has
 * passed, shows the container and calls the subclass's UpdateView. While the container is shown,
 * each session user data event reschedules a refresh after the offset, so a burst of changes
 * yields one redraw. Subclasses read player answers through the GetSuitable helpers, which keep
 * only data tagged with this activity's start id.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.App.Model.Players;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace SelviVio.Activities.Modules.Polls.Components.Items {
	public abstract class BasePollVisualizerItem<TGame, TSettings> : MonoBehaviour
		where TGame : class, IActivityEntity, new()
		where TSettings : BasePollSettingsData, new()
	{
		[SerializeField] private float _delayOffset = 0.2f;
		[SerializeField] private	GameObject	_gameObjectContainer	= null;

		private float				_timeToShowOrUpdateView	= float.MaxValue;
		private int?				_activityId				= null;
		private long				_activityStartId		= 0L;
		protected TSettings			Settings				{ get; private set; }

		protected abstract void UpdateView();

		protected virtual void OnEnable() {
			_gameObjectContainer.SetActive(false);
			_activityId = ActivitiesUtil.FindActivityId<TGame>(ActivityState.Running);
			// float.MaxValue means nothing is scheduled; it is reset here so a time left from the
			// previous enable cannot fire.
			_timeToShowOrUpdateView = float.MaxValue;
			InitValues();
			ShowViewAfterDelay();
			UsersModel.DataEvents.AddHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
		}

		protected virtual void Update() {
			// The time goes back to float.MaxValue before ShowView, so each scheduled time
			// triggers exactly one redraw.
			if (Time.time > _timeToShowOrUpdateView) {
				_timeToShowOrUpdateView = float.MaxValue;
				ShowView();
			}
		}

		protected virtual void OnDisable() {
			UsersModel.DataEvents.RemoveHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
		}

		protected IEnumerable<UniversalSessionUserData> GetSuitableUserDataCollection() {
			// Only players whose session data Long equals the current activity start id are kept,
			// so data carrying any other start id is ignored.
			return PlayersModel.GetAllObservedPlayers()
				.Select(UsersModel.GetUniversalSession)
				.Where(userData => userData.Data.Long == _activityStartId)
				.ToList()
			;
		}

		protected IEnumerable<UniversalSessionUserData> GetSuitableUserDataCollectionFor(List<int> teamsRoleIds) {
			// Keeps the first matching user for each role and stops once every requested role has
			// one; e.g. roles [3,5] with users of roles 3, 3, 5 gives the first role-3 user and
			// the role-5 user.
			var list = GetSuitableUserDataCollection();
			var res = new List<UniversalSessionUserData>();
			var added = new List<int>();
			foreach (var userData in list) {
				int? role = UsersModel.GetPlayerRoleFrom(userData.UserId, teamsRoleIds);
				if (role != null && !added.Contains(role.Value)) {
					added.Add(role.Value);
					res.Add(userData);
					if (added.Count >= teamsRoleIds.Count) {
						break;
					}
				}
			}
			return res;
		}

		private void InitValues() {
			if (_activityId != null) {
				int activityId = _activityId.Value;
				_activityStartId = ActivitiesUtil.GetActivityStartId(activityId);
				Settings = ActivitiesSettingsModel.GetSettings<TSettings>(activityId);
			}
		}

		private void ShowViewAfterDelay() {
			// With no running activity nothing is scheduled, and the view stays hidden.
			if (_activityId != null) {
				float time = ActivitiesUtil.GetTimeFromStart(_activityId.Value);
				// Example: DelayBefore 10 with 4 s elapsed shows the view after 6 + 0.2 s; if the
				// delay has already passed, the timeout clamps to 0.
				float timeout = Mathf.Max(0f, Settings.DelayBefore - time);
				_timeToShowOrUpdateView = Time.time + timeout + _delayOffset;
			}
		}

		private void ShowView() {
			_gameObjectContainer.SetActive(true);
			UpdateView();
		}

		private void UniversalSessionUserHandler(UniversalSessionUserData data) {
			// Only a visible view is refreshed; before it appears, the initial schedule stands.
			if (_gameObjectContainer.activeSelf) {
				_timeToShowOrUpdateView = Time.time + _delayOffset;
			}
		}
	}
}
