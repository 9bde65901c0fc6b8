/*
 * A collectible that, once its conditions are met, activates a trigger destroyer object and, after
 * a delay, reports its spawn group and score through OnGathered. It also activates a second
 * destroyer object once its activity leaves the Running state. InitWith supplies the activity id
 * and group that both paths use.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Modules.Gathering.Model.Data;
using System;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Activities.Modules.Gathering.Entities
{
  public class GatheringEntity : BaseConditionsHandler, IGatheringEntity
  {
    [SerializeField] private GameObject _gameObjectDestroyerByTrigger;
    [SerializeField] private GameObject _gameObjectDestroyerByGameFinished;
    [SerializeField] private int _scoreToAdd = 1;
    [SerializeField] private float _delayBeforeAddScore = 1f;

    private int _activityId;
    private SpawnGroup _spawnGroup;

    void IGatheringEntity.InitWith(int activityId, SpawnGroup spawnGroup)
    {
      _activityId = activityId;
      _spawnGroup = spawnGroup;
    }

    /// <summary>
    /// The event starts with an empty handler, so it can be raised without a null check.
    /// </summary>
    public event Action<SpawnGroup, int> OnGathered = (spawnGroup, scoreToAdd) => {};

    protected override void HandleConditionsRespected()
    {
      // The trigger destroyer's active state marks the entity as already gathered, so repeated
      // condition hits report only once.
      if (!_gameObjectDestroyerByTrigger.activeSelf)
      {
        this.CallAfter(_delayBeforeAddScore, () => OnGathered(_spawnGroup, _scoreToAdd));
        _gameObjectDestroyerByTrigger.SetActive(true);
      }
    }

    protected void OnEnable() =>
      ActivitiesStatesModel.OnActivityStateChanged += ActivityStateChangedHandler;

    protected void OnDisable() =>
      ActivitiesStatesModel.OnActivityStateChanged -= ActivityStateChangedHandler;
    
    private void ActivityStateChangedHandler(int activityId, ActivityState oldState,
      ActivityState newState)
    {
      // For this entity's activity, any state other than Running counts as finished.
      if (activityId == _activityId && newState != ActivityState.Running)  
        _gameObjectDestroyerByGameFinished.ChangeStateIfNeed(true);
    }
  }
}
