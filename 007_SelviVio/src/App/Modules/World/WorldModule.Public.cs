/*
 * Runs the world module's static logic. Init loads special objects, world parts and groups,
 * registers data handlers, applies the configured volume, starts shared-data requests and computes
 * initial object states. Special objects follow a mode-dependent mix of server and local ids,
 * refreshed on either data event; world parts follow whichever groups have respected conditions.
 * Server video stream data goes to performers and to OnVideoStreamsUpdated, with test streams
 * merged in until the next server update clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.CoreLib.Patterns;
using PrinoNo.CoreLib.Utils.UnityBased;
using SelviVio.App.Modules.World.Components;
using SelviVio.App.Modules.World.Model.Configs;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Modules.World.Model.DataHolders;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Systems.Communication.Model.Enumerations;

namespace SelviVio.App.Modules.World
{
    public partial class WorldModule
    {
        /// <summary>
        /// Starts with an empty handler, so GetInvocationList never sees a null delegate.
        /// </summary>
        public static event Action OnVideoStreamsUpdated = () => { };
        public static float VideoStreamsVolume { get; private set; } = 1f;
        private static VideoStreamsData SourceVideoStreamData { get; set; } = new VideoStreamsData();

        /// <summary>
        /// False both before any test data is added and after a server update discards it.
        /// </summary>
        public static bool IsUsingTestVideoStreamsData(int videoId)
        {
            return _testVideoStreams is not null && _testVideoStreams.Exists(s => s.VideoId == videoId);
        }

        /// <summary>
        /// Removes every test entry with that id, then re-sends the merged VideoStreams to
        /// performers. With no test list, it only re-sends.
        /// </summary>
        public static void StopUsingTestVideoStreamsData(int videoId)
        {
            _testVideoStreams?.RemoveAll(s => s.VideoId == videoId);

            VideoStreamPerformer.ForEach
            (
                v => TryCatchUtil.TryInvoke(() => v.Handle(VideoStreams))
            );
        }

        /// <summary>
        /// Adding the same id twice keeps both entries; the merge in VideoStreams lets the later
        /// one win.
        /// </summary>
        public static void UseVideoStreamTestData(VideoStreamData data)
        {
            _testVideoStreams ??= new List<VideoStreamData>();

            _testVideoStreams.Add(data);

            VideoStreamPerformer.ForEach
            (
                v => TryCatchUtil.TryInvoke(() => v.Handle(VideoStreams))
            );
        }

        public static void ChangeVideoStreamsVolume(float volume)
        {
            VideoStreamsVolume = volume;

            VideoStreamPerformer.ForEach(v => v.ChangeVideoStreamsVolume(volume));
        }

        /// <summary>
        /// A server update discards all test overrides, so performers receive pure server data
        /// until test data is added again.
        /// </summary>
        private static void VideoStreamsHandler(VideoStreamsData videoStreamsData)
        {
            _testVideoStreams = null;

            SourceVideoStreamData = videoStreamsData;

            VideoStreamPerformer.ForEach(v => TryCatchUtil.TryInvoke(() => v.Handle(VideoStreams)));

            // A throwing subscriber is logged and skipped; the rest still receive the update.
            foreach (Action handler in OnVideoStreamsUpdated.GetInvocationList())
                TryCatchUtil.TryInvoke(handler);
        }

        private static WorldConfig Config => ConfigModule.GetConfig<WorldConfig>();

        /// <summary>
        /// Both id arrays are read fresh on each access, so ChangeStateIfNeed queries the models
        /// once per special object.
        /// </summary>
        private static int[] SpecialObjectServerIds => SharedModel.GetOrInitServer<SpecialObjectsData>((int)SharedSubModel.SpecialObjects).ActiveIds;
        private static int[] SpecialObjectLocalIds => LocalModel.GetOrInit<GameSettingsData>(DataIds.GameSettings).SpecialObjectLocalIds;

        /// <summary>
        /// States are computed last so objects match whatever data the models already hold, without
        /// waiting for a data event.
        /// </summary>
        public static void Init()
        {
            InitFromHolders(Instance._specialObjectHolders, SpecialObjects);

            InitFromHolders(Instance._worldPartHolders, WorldParts);

            InitFromHolders(Instance._worldPartsGroupHolders, WorldPartsGroups);

            InitHandlers();

            ChangeVideoStreamsVolume(Config._startVideoStreamsVolume);

            RequestWorldData();

            UpdateSpecialObjectsStates();

            UpdateWorldPartsStates();
        }

        private static void InitHandlers()
        {
            LocalModel.DataEvents.AddHandler<GameSettingsData>(GameSettingsHandler);

            SharedModel.DataEvents.AddHandler<SpecialObjectsData>(SpecialObjectsHandler);

            SharedModel.DataEvents.AddHandler<VideoStreamsData>(VideoStreamsHandler);

            // A condition change in any group recomputes every world part, not only that group's
            // parts.
            WorldPartsGroups.ForEach
            (
                g => g._conditions.OnStateChanged += UpdateWorldPartsStates
            );
        }

        /// <summary>
        /// Each sub-model is requested both with RequestSharedUntilSuccess and periodically. Video
        /// streams poll every interval, special objects every fifth and weather every eleventh.
        /// </summary>
        private static void RequestWorldData()
        {
            CommunicationSystem.RequestSharedUntilSuccess<SpecialObjectsData>((int)SharedSubModel.SpecialObjects, 5f);
            CommunicationSystem.RequestSharedUntilSuccess<VideoStreamsData>((int)SharedSubModel.VideoStreams, 5f);
            CommunicationSystem.RequestSharedUntilSuccess<WeatherData>((int)SharedSubModel.Weather, 5f);

            CommunicationSystem.RequestSharedPermanently<SpecialObjectsData>((int)SharedSubModel.SpecialObjects, RequestPermanentlyKind.Every5ThInterval);
            CommunicationSystem.RequestSharedPermanently<VideoStreamsData>((int)SharedSubModel.VideoStreams, RequestPermanentlyKind.EveryInterval);
            CommunicationSystem.RequestSharedPermanently<WeatherData>((int)SharedSubModel.Weather, RequestPermanentlyKind.Every11ThInterval);
        }

        /// <summary>
        /// The payload is ignored; the ids are re-read from the shared model.
        /// </summary>
        private static void SpecialObjectsHandler(SpecialObjectsData _)
        {
            UpdateSpecialObjectsStates();
        }

        private static void GameSettingsHandler(GameSettingsData _)
        {
            UpdateSpecialObjectsStates();
        }

        private static void UpdateSpecialObjectsStates()
        {
            SpecialObjects.ForEach(ChangeStateIfNeed);
        }

        /// <summary>
        /// Example: server ids are [3] and local ids are [1], and the entry has server id 3 and
        /// local id 2. fromServer is true and fromLocal is false, so Server and Any pass true while
        /// Local and Both pass false. Unknown mode values fall to false.
        /// </summary>
        private static void ChangeStateIfNeed(SpecialObjectData data)
        {
            var fromServer = Array.IndexOf(SpecialObjectServerIds, data._specialObjectServerId) >= 0;
            var fromLocal = Array.IndexOf(SpecialObjectLocalIds, data._specialObjectLocalId) >= 0;

            var needToBeActive = data._activationMode switch
            {
                SpecialObjectData.ActivationMode.Server => fromServer,
                SpecialObjectData.ActivationMode.Local => fromLocal,
                SpecialObjectData.ActivationMode.Any => fromServer || fromLocal,
                SpecialObjectData.ActivationMode.Both => fromServer && fromLocal,
                _ => false
            };

            data._gameObject.ChangeStateIfNeed(needToBeActive);
        }

        
        /// <summary>
        /// Example: respected group A lists [1, 2] and unrespected group B lists [2, 3]. The active
        /// ids become [1, 2], so parts 1 and 2 get true and part 3 gets false.
        /// </summary>
        private static void UpdateWorldPartsStates()
        {   
            UpdateActiveWorldPartsIds();

            foreach (var worldPart in WorldParts)
            {
                var needToBeActive = ActiveWorldPartsIds.Contains(worldPart._worldPartId);

                worldPart._gameObject.ChangeStateIfNeed(needToBeActive);
            }
        }

        private static void UpdateActiveWorldPartsIds()
        {
            // Cleared first so ids from groups that are no longer respected drop out.
            ActiveWorldPartsIds.Clear();
            
            ActiveWorldPartsIds.AddRange
            (
                from @group in WorldPartsGroups
                where GroupRespected(@group)
                from part in GroupWorldParts(@group)
                select part
            );
        }
    }
}
