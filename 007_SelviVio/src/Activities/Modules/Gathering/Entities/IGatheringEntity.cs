/*
 * Entity set up with a gathering id and spawn group, which raises OnGathered with a group and an
 * int.
 */
using System;
using SelviVio.Activities.Modules.Gathering.Model.Data;

namespace SelviVio.Activities.Modules.Gathering.Entities
{
    public interface IGatheringEntity
    {
        event Action<SpawnGroup, int> OnGathered;

        void InitWith(int gatheringId, SpawnGroup spawnGroup);
    }
}
