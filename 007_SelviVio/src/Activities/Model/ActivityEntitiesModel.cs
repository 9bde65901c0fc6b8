using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Interfaces;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Model
{
    public static class ActivityEntitiesModel
    {
        private static readonly List<IActivityEntity> GameEntities = new List<IActivityEntity>();
        private static readonly Dictionary<Type, List<int>> IdsByType = new Dictionary<Type, List<int>>();

        public static void RegisterEntity(IActivityEntity entity)
        {
            CheckForDuplicatesIfEditor(entity);
            GetActivitiesIds(entity.GetType()).Add(entity.ActivityId);
            GameEntities.Add(entity);
        }
        public static void UnregisterEntity(IActivityEntity entity)
        {
            GetActivitiesIds(entity.GetType()).Remove(entity.ActivityId);
            GameEntities.Remove(entity);
        }
        public static IEnumerable<int> GetActivitiesIds(ActivityKind kind)
        {
            return GameEntities
                .Where(e => e.ActivityKind == kind)
                .Select(e => e.ActivityId)
                .OrderBy(id => id)
                .ToList();
        }
        public static IEnumerable<int> GetActivitiesIds<T>() where T : class, IActivityEntity, new()
        {
            return GetActivitiesIds(typeof(T));
        }
        private static void CheckForDuplicatesIfEditor(IActivityEntity entity)
        {
#if UNITY_EDITOR
            foreach (IActivityEntity otherEntity in GameEntities)
            {
                if (otherEntity.ActivityKind == entity.ActivityKind && otherEntity.ActivityId == entity.ActivityId)
                {
                    AppConsole.LogError($"Duplicated activities Ids: {entity.GetType()} and {otherEntity.GetType()}", true);
                }
            }
#endif
        }
        private static List<int> GetActivitiesIds(Type type)
        {
            return IdsByType.GetOrAddNew(type);
        }
    }
}
