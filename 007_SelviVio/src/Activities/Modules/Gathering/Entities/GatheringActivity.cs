/*
 * Spawns collectible entities while a gathering activity runs and adds each collection's score to
 * the scoreboard. When running starts, every spawn group spawns its full batch. Each gathered
 * event lowers the group's live count and the total live count, and it may spawn another full
 * batch for that group. Counts are cleared when running finishes.
 */
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Gathering.Model.Data;
using SelviVio.Core.Modules.Navigation;
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Activities.Modules.Gathering.Entities
{
  public class GatheringActivity : ActivityWithScoreboard<GatheringSettingsData>
  {
    [SerializeField] private List<SpawnGroup> _spawnGroups;
    /// <summary>
    /// A respawn happens only while the total live count is at or below this value.
    /// </summary>
    [SerializeField] public int _maxTotalNumToReSpawn = 20;

    private readonly Dictionary<SpawnGroup, int> _numBySpawnGroup = new Dictionary<SpawnGroup, int>();
    private int _totalNum;

    protected override void StartActivityRunning()
    {
      base.StartActivityRunning();
      _spawnGroups.ForEach(Spawn);
    }

    protected override void FinishActivityRunning()
    {
      base.FinishActivityRunning();
      _numBySpawnGroup.Clear();
      _totalNum = 0;
    }

    private void Spawn(SpawnGroup group)
    {
      for (var i = 0; i < group._numToSpawn; i++)
      {
        var pos = NavigationModule.GetRandomPose(group._locationId).position;
        var rot = RandomUtil.GetRandomRotationY();
        // Prefabs are used in rotation: with 3 prefabs, entity 4 uses the first one again. The
        // list must not be empty, because the index is taken modulo its count.
        var prefab = group._prefabs[i % group._prefabs.Count];
        var entity = Instantiate(prefab, pos, rot).GetComponent<IGatheringEntity>();
        _numBySpawnGroup[group] = GetNum(group) + 1;
        _totalNum++;
        entity.InitWith(ActivityId, group);
        entity.OnGathered += GatheredHandler;
      }
    }

    private void GatheredHandler(SpawnGroup group, int scoreToAdd)
    {
      ScoreboardModel.AddVisualScore(ActivityId, scoreToAdd);
      _numBySpawnGroup[group] = GetNum(group) - 1;
      _totalNum--;
      
      // Example: with limits 20 and 5, a gather that leaves 18 in total and 5 in the group spawns
      // another _numToSpawn entities for that group.
      if (_totalNum <= _maxTotalNumToReSpawn && _numBySpawnGroup[group] <= group._maxNumToReSpawn)
        Spawn(group);
    }

    private int GetNum(SpawnGroup spawnGroup) => _numBySpawnGroup.GetOrDefault(spawnGroup);
  }
}
