/*
 * Tracks a character transform against registered room boxes and location zones, publishing the
 * results as static state and events. Scene holders register RoomsData and LocationData while they
 * are enabled. Tracking runs in LateUpdate once the character has moved at least one unit from the
 * last recorded position. TrackPosition sorts any pending lists by order and takes the first box
 * containing the point to set RoomId, AreaIndex, NearbyAreas and RoomsToObserve. It then takes the
 * first tracked zone to set TrackedLocationId, raising events on changes. The module also renders
 * and caches a top-down map texture and converts positions to map fractions.
 */
namespace SelviVio.Core.Modules.Navigation {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PrinoNo.AssFramework.Core.Modules;
    using PrinoNo.AssFramework.App.Modules.Cameras;
    using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
    using PrinoNo.AssFramework.App.Modules.Config;
    using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
    using PrinoNo.CoreLib.Utils.UnityBased;
    using SelviVio.Libs.GeometryLib.Model.Utils;
    using PrinoNo.RenderingLib.Modules.Culling;
    using Model;
    using Model.Configs;
    using Model.DataHolders;
    using Model.Utils;
    using SelviVio.Core.Model.Shared;
    using SelviVio.Core.Model.Shared.Data;
    using UnityEngine;

    public class NavigationModule : BaseMonoModule<NavigationModule> {
        /// <summary>
        /// Initialised with empty handlers so Invoke needs no null check.
        /// </summary>
        public static event Action OnAreaChanged = () => {};
        public static event Action OnRoomChanged = () => {};
        public static event Action OnTrackedLocationChanged = () => {};

        public static Transform TransformCharacter { get; private set; }

        /// <summary>
        /// Set to -1 by StartTracking until a box contains the character; they keep their last
        /// values after the character leaves every box.
        /// </summary>
        public static int AreaIndex   { get; private set; }
        public static int RoomId      { get; private set; }
        public static int TrackedLocationId { get; private set; }

        /// <summary>
        /// Reused lists refilled in place, so callers holding a reference see each update.
        /// </summary>
        public static List<int> NearbyAreas { get; } = new();
        public static List<int> RoomsToObserve { get; } = new();
        
        /// <summary>
        /// Squared, so it stands for one world unit of movement.
        /// </summary>
        private const  float      MinDeltaSqrMagnitude = 1f;

        /// <summary>
        /// So far above any real position that the next delta always passes the threshold, forcing
        /// a track on the next LateUpdate.
        /// </summary>
        private static readonly Vector3 DummyPosition      = Vector3.up * float.MaxValue;
        
        private static readonly List<RoomsData>    Rooms             = new();
        private static readonly List<LocationData> Locations         = new();
        private static readonly List<LocationData> TrackedLocations  = new();
        /// <summary>
        /// GetLocations creates an empty list on the first lookup of an id.
        /// </summary>
        private static readonly Dictionary<int, List<LocationData>>   LocationsById = new();
        /// <summary>
        /// A later box covering the same room id replaces the earlier entry.
        /// </summary>
        private static readonly Dictionary<int, RoomsData>   RoomsByRoomId = new();

        private static Texture2D _mapTexture;
        private static bool      _needSortRooms;
        private static bool      _needSortTrackedLocations;
        private static Vector3   _lastTrackedPosition = DummyPosition;

        /// <summary>
        /// The box that matched in the last successful TrackRoomArea; nearby areas and rooms to
        /// observe are computed against it.
        /// </summary>
        private static RoomsData _lastRooms;

        
#region API.Public
        public static void RegisterLocation(LocationData data) {
            Locations.Add(data);
            GetLocations(data._locationId).Add(data);

            // Only tracked locations mark the list for re-sorting and force a re-check, even
            // without movement.
            if (data._isTracked) {
                TrackedLocations.Add(data);
                _needSortTrackedLocations = true;
                _lastTrackedPosition      = DummyPosition;
            }
        }

        public static void UnregisterLocation(LocationData data) {
            Locations.Remove(data);
            GetLocations(data._locationId).Remove(data);
            
            // Removal keeps the list's order, so no re-sort is needed, but the reset still forces
            // a re-check.
            if (data._isTracked) {
                TrackedLocations.Remove(data);
                _lastTrackedPosition = DummyPosition;
            }
        }

        public static void RegisterRoomAreas(RoomsData data) {
            // Maps room ids _startRoomId..start+count-1 to this box; start 5 with rooms (2,1,2)
            // covers 5..8.
            int roomsCount = data._numRooms.x * data._numRooms.y * data._numRooms.z;
            
            for (int roomIndex = 0; roomIndex < roomsCount; roomIndex++) {
                RoomsByRoomId[data._startRoomId + roomIndex] = data;
            }
            
            Rooms.Add(data);
            
            _needSortRooms       = true;
            _lastTrackedPosition = DummyPosition;
        }

        public static void UnregisterRoomAreas(RoomsData data) {
            Rooms.Remove(data);
            _lastTrackedPosition = DummyPosition;
        }

        public static Texture GetMapTexture() {
            CreateMapTextureIfNotYet();
            return _mapTexture;
        }

        public static void CreateMapTextureIfNotYet() {
            // With a custom map prefab configured nothing is rendered here, and GetMapTexture
            // returns null unless a texture was rendered earlier.
            if (_mapTexture == null && MapConfig._customMapPrefab == null) {
                CreateMapTexture();
            }
        }

        /// <summary>
        /// Picks one location registered under the id at random and samples a pose in its zone.
        /// </summary>
        public static Pose GetRandomPose(int locationId) {
            var location = GetLocation(locationId);
            return ZoneUtil.GetRandomPose(location._zone);
        }

        public static IEnumerable<LocationData> GetLocationsForMap() {
            return Locations.Where(l => l._isVisibleOnMap);
        }

        /// <summary>
        /// Uses the box recorded for roomId, with the defaults of randomness 1 and 20 tries.
        /// </summary>
        public static Vector3 GetRandomPosition(int roomId, int areaIndex) {
            return GetRandomPosition(GetRooms(roomId), roomId, areaIndex);
        }

        public static Vector3 GetRandomPosition(RoomsData rooms, int roomId, int areaIndex, float randomness = 1f, int numTry = 20) {
            return RoomsUtil.GetRandomPosition(rooms, roomId, areaIndex, randomness, numTry);
        }

        /// <summary>
        /// Runs one check at once, ignoring the movement threshold.
        /// </summary>
        public static void TrackPositionOnce(Vector3 position) {
            TrackPosition(position);
        }

        public static RoomsData GetRooms(int roomId) {
            return CollectionsUtil.GetOrNull(roomId, RoomsByRoomId);
        }
        
        /// <summary>
        /// Map position as x and z fractions of the map bounds; an override is returned as given.
        /// </summary>
        public static Vector2 GetNormalizedOnMap(LocationData data) {
            if (data._overrideOnMapPosition) {
                return data._overridenPosition;
            }

            return GetNormalizedOnMap(ZoneUtil.GetPosition(data._zone, Vector3.zero));
        }

        /// <summary>
        /// Resets the room and area ids and forces a track on the next LateUpdate;
        /// TrackedLocationId is left as it was.
        /// </summary>
        public static void StartTracking(Transform transformCharacter) {
            TransformCharacter = transformCharacter;
            AreaIndex     = -1;
            RoomId        = -1;

            _lastTrackedPosition = DummyPosition;
        }
        
        /// <summary>
        /// Only stops LateUpdate tracking; all ids and lists keep their last values.
        /// </summary>
        public static void StopTracking() {
             TransformCharacter = null;
        }
#endregion


#region Private
        private static void DispatchAreaChanged() {
            OnAreaChanged.Invoke();
        }
        
        private static void DispatchRoomChanged() {
            OnRoomChanged.Invoke();
        }
        
        private static void DispatchTrackedLocationChanged() {
            OnTrackedLocationChanged.Invoke();
        }

        private static LocationData GetLocation(int locationId) {
            return GetLocations(locationId).GetRandomFrom();
        }
        
        private static List<LocationData> GetLocations(int id) {
            return CollectionsUtil.GetOrAddNew(id, LocationsById);
        }

        private static Vector2 GetNormalizedOnMap(Vector3 position) {
            var normalizedX = GetNormalizedOnMap(position.x, 0);
            var normalizedZ = GetNormalizedOnMap(position.z, 2);
            return new Vector2(normalizedX, normalizedZ);
        }
        
        /// <summary>
        /// Renders the map camera once, straight down from the top of the bounds, into a temporary
        /// render texture and copies it into an RGB24 texture. Occlusion is switched off around the
        /// render and turned back on only if it was on before.
        /// </summary>
        private static void CreateMapTexture() {
            var isOcclusionActive = CullingModule.IsOcclusionActive;
            
            var  bounds       = MapConfig._mapBounds;
            int  height       = MapConfig._mapTextureHeight;
            // Width keeps the bounds' x:z aspect; the default 900×800 bounds at height 1024 give
            // 1152.
            int  width      = (int) (height * bounds.size.x / bounds.size.z);

            var data = CamerasModule.GetCameraData(CameraKind.Map);
            var  mapCamera = data._camera;
            var  mapCameraTransform = mapCamera.transform;
            var  temporaryRenderTexture = RenderTexture.GetTemporary(width, height, 32);
            
            _mapTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

            if (isOcclusionActive) {
                CullingModule.DeactivateOcclusion();
            }
            
            mapCameraTransform.position   = bounds.center + Vector3.up * bounds.extents.y;
            mapCameraTransform.eulerAngles = Vector3.right * 90f;

            mapCamera.orthographic = true;
            // orthographicSize is half the view height, so the view covers the bounds' full z
            // depth.
            mapCamera.orthographicSize = bounds.size.z / 2f;
            mapCamera.targetTexture = temporaryRenderTexture;
            mapCamera.cullingMask = -1;
            mapCamera.enabled = true;
            mapCamera.Render();
            // Detached and disabled again so the map camera does not keep rendering each frame.
            mapCamera.targetTexture = null;
            mapCamera.enabled = false;

            TexturesUtil.Copy(temporaryRenderTexture, _mapTexture);
            RenderTexture.ReleaseTemporary(temporaryRenderTexture);
            
            if (isOcclusionActive) {
                CullingModule.ActivateOcclusion();
            }
        }
        
        /// <summary>
        /// Fraction across the bounds on one axis (0 is x, 2 is z), clamped to 0..1. With the
        /// default bounds, x runs -170..730, so 280 gives 0.5.
        /// </summary>
        private static float GetNormalizedOnMap(float position, int index) {
            var bounds = MapConfig._mapBounds;
            float min = bounds.min[index], max = bounds.max[index];
            return Mathf.InverseLerp(min, max, position);
        }
        
        /// <summary>
        /// Runs after all Update calls, once a character is being tracked.
        /// </summary>
        private void LateUpdate() {
            if (TransformCharacter != null) {
                ProcessTracking();
            }
        }

        private static void ProcessTracking() {
            var position = TransformCharacter.position;
            // Measured from the position recorded at the last change. When a check finds no change
            // that position stays the same, so checks keep running every frame until something
            // changes.
            var deltaPosition = position - _lastTrackedPosition;

            if (deltaPosition.sqrMagnitude >= MinDeltaSqrMagnitude) {
                TrackPosition(position);
            }
        }

        private static void TrackPosition(Vector3 position) {
            // Sorting is deferred to here, so several registrations cost one sort; lower orders
            // win among boxes and zones alike.
            SortIfNeed(ref _needSortRooms,            Rooms,            RoomsData.Comparison);
            SortIfNeed(ref _needSortTrackedLocations, TrackedLocations, LocationData.Comparison);
            
            ProcessRoomAreas(position);
            ProcessTrackedLocations(position);
        }

        private static void SortIfNeed<T>(ref bool needSort, List<T> list, Comparison<T> comparison) {
            if (needSort) {
                list.Sort(comparison);
                needSort = false;
            }
        }

        private static void ProcessRoomAreas(Vector3 position) {
            if (TrackRoomArea(position, out var roomId, out var areaIndex)) {
                // Both ids are compared, since a room change can keep the same area index.
                var isAreaChanged = AreaIndex != areaIndex;
                var isRoomIdChanged = RoomId != roomId;
                var isAreaChangedAnyWay = isAreaChanged || isRoomIdChanged;
                
                AreaIndex = areaIndex;
                RoomId    = roomId;

                if (isAreaChangedAnyWay) {
                    _lastTrackedPosition = position;

                    RoomsUtil.GetNearbyAreas(_lastRooms, areaIndex, NearbyAreas);

                    // A room change raises only OnRoomChanged, even if the area changed too, so
                    // OnAreaChanged means a new area within the same room.
                    if (isRoomIdChanged) {
                        RoomsUtil.GetRoomsToObserve(_lastRooms, roomId, EventSettings.UseNearbyRooms, RoomsToObserve);
                        DispatchRoomChanged();
                    }
                    else {
                        DispatchAreaChanged();
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns at the first box, in sorted order, that contains the point; TryTrackPosition
        /// leaves both outputs at -1 when none does.
        /// </summary>
        private static bool TrackRoomArea(Vector3 position, out int roomId, out int areaIndex) {
            roomId    = -1;
            areaIndex = -1;

            foreach (var roomsData in Rooms) {
                if (RoomsUtil.TryTrackPosition(position, roomsData, out roomId, out areaIndex)) {
                    _lastRooms = roomsData;
                    return true;
                }
            }

            return false;
        }
        
        private static void ProcessTrackedLocations(Vector3 position) {
            // With no tracked zone the id is 0, so leaving every zone raises a change to 0.
            var locationId = TrackLocation(position)?._locationId ?? default;

            if (locationId != TrackedLocationId) {
                TrackedLocationId = locationId;

                _lastTrackedPosition = position;
                
                DispatchTrackedLocationChanged();
            }
        }

        /// <summary>
        /// Returns the first match in _order, so overlapping zones resolve to the lowest order.
        /// </summary>
        private static LocationData TrackLocation(Vector3 position) {
            foreach (var location in TrackedLocations) {
                if (location._zone.IsInZone(position)) {
                    return location;
                }
            }

            return null;
        }
#endregion

        /// <summary>
        /// Fetched from ConfigModule on each access.
        /// </summary>
        private static MapConfig MapConfig => ConfigModule.GetConfig<MapConfig>();
        private static EventSettingsData EventSettings => SharedModel.EventSettings;
    }
}
