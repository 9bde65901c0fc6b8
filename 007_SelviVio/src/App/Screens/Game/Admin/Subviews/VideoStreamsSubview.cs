/*
 * Edits the shared video stream list. Awake builds one item per VideoStreamEnumAttribute value,
 * labelled with its enum name. The send button collects the streams from those items into
 * VideoStreamsData and sends it to the server.
 */
using System.Collections.Generic;
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Modules.World.Model.EnumAttributes;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.EnumLib.Model;
using static SelviVio.Core.Model.Shared.SharedModel;
using Object = UnityEngine.Object;

namespace SelviVio.App.Screens.Game.Admin.Subviews
{
    public class VideoStreamsSubview : BaseAdminSubview
    {
        [SerializeField]
        Button _buttonSend;
        [SerializeField]
        Transform _transformItemsContainer;
        [SerializeField]
        VideoStreamItem _videoStreamItemPrefab;

        private readonly List<VideoStreamItem> _videoStreamItems = new List<VideoStreamItem>();
        
        protected override void Awake()
        {
            base.Awake();
            _buttonSend.onClick.AddListener(SendClickHandler);
            
            InitItems();
        }

        private void InitItems()
        {
            int count = EnumModel.GetEnumCount<VideoStreamEnumAttribute>();

            // Enum value 0 is skipped, and item order follows enum order.
            for (int enumId = 1; enumId < count; enumId++)
            {
                string name = EnumModel.GetEnumName<VideoStreamEnumAttribute>(enumId);
                VideoStreamItem item = Object.Instantiate(_videoStreamItemPrefab, _transformItemsContainer);
                
                item.Init(enumId, name);
                _videoStreamItems.Add(item);
            }
        }
        
        private void SendClickHandler()
        {
            var data = GetOrInitServer<VideoStreamsData>(ServerSharedDataAttributeType.VideoStreams);
            List<VideoStreamData> videoStreams = data.VideoStreams;
            // The shared list is cleared and refilled in place. The data object then holds exactly
            // what the items return at this moment, with no earlier entries.
            videoStreams.Clear();
            
            _videoStreamItems.ForEach(i =>
            {
                VideoStreamData videoStream = i.GetVideoStream(false);
                // Items that return null add no entry. With three items of which one returns null,
                // only two streams are sent.
                if (videoStream != null)
                {
                    videoStreams.Add(videoStream);
                }
            });
            
            SetStateAsSending();
            CommunicationSystem.SendServerShared(data, SetStateAsSent);
        }
    }
}
