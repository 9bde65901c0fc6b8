/*
 * Connects one activity's presentation data to a SlideItem: server activity updates drive which
 * slide is shown, and chat volatile updates drive the pointer. On enable it subscribes to both
 * streams and at once pushes the current model data, so the view does not wait for the next
 * update. Updates for other activity ids are ignored.
 */
using SelviVio.Activities.Model.EnumAttributes;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Presentations.Model.Data;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Services.Chat;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.EnumLib.Model.Interfaces;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Modules.Presentations.Components.Items
{
    public sealed class PresentationVisualizerItem : MonoBehaviour, IWithEnumAttributes
    {
        [FormerlySerializedAs("_gameId")]
        [ActivityEnum]
        [SerializeField] private int _activityId;
        [SerializeField] private SlideItem _slideItem;

        private void OnEnable()
        {
            ActivitiesModel.DataEvents.AddHandler<UniversalServerActivityData>(PresentationServerHandler);
            ChatService.DataEvents.AddHandler<PresentationVolatileData>(PresentationVolatileHandler);
            StartVisualization();
        }
        
        private void OnDisable()
        {
            ActivitiesModel.DataEvents.RemoveHandler<UniversalServerActivityData>(PresentationServerHandler);
            ChatService.DataEvents.RemoveHandler<PresentationVolatileData>(PresentationVolatileHandler);
        }

        private void StartVisualization()
        {
            // Data whose Long differs from the current start id comes from an earlier run of the
            // activity. Its slide index and text are reset to 0 and an empty string, so a stored
            // index of 5 becomes 0 after a restart.
            var modelData = ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(_activityId, DataIds.Universal);
            if (modelData.Data.Long != ActivitiesUtil.GetActivityStartId(_activityId))
            {
                modelData.Data.IntArray = new int[1];
                modelData.Data.StringArray = new string[]{string.Empty};
            }

            // Setting the id makes sure the id check in PresentationServerHandler accepts this
            // data.
            modelData.ActivityId = _activityId;
            PresentationServerHandler(modelData);
        }

        private void PresentationServerHandler(UniversalServerActivityData data)
        {
            if (data.ActivityId == _activityId)
            {
                // Slides can be null before loading finishes; SlideItem only switches slides once
                // the array is non-empty.
                var slides = PresentationsModule.GetSlidesOrNull(_activityId);
                _slideItem.UpdateSlideView(slides, data);
            }
        }
        
        private void PresentationVolatileHandler(PresentationVolatileData data)
        {
            if (data.ActivityId == _activityId)
            {
                _slideItem.UpdatePointerView(data);
            }
        }
    }
}
