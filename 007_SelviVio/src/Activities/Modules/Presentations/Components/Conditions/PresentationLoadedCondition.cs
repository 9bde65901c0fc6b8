/*
 * Holds once PresentationsModule reports the configured activity as loaded, and is checked again
 * on each presentation state update.
 */
using SelviVio.Activities.Model.EnumAttributes;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Modules.Presentations.Components.Conditions
{
    public class PresentationLoadedCondition: BasePresentationCondition, IWithEnumAttributes
    {
        /// <summary>
        /// Scene and prefab data saved under the name _gameId still load into this field.
        /// </summary>
        [FormerlySerializedAs("_gameId")]
        [ActivityEnum]
        [SerializeField] private int _activityId;
        
        protected override bool IsConditionRespected()
        {
            return PresentationsModule.IsLoaded(_activityId);
        }
    }
}
