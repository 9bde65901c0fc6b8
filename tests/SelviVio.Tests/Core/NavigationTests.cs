/*
 * Tests NavigationModule as it tracks a character through a grid of rooms and areas from a
 * RoomsHolder, and through zones from LocationHolders. Each test builds the scene, calls
 * StartTracking, moves the character, and runs one frame per move before checking ids, neighbour
 * lists or event counts. BuildRoomsAndCharacter is internal, so other test classes can use the
 * same two-room layout.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Libs.GeometryLib.Model.Data;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// NavigationModule tracking a character through the rooms and locations that the scene's
    /// holders register.
    /// </summary>
    public class NavigationTests
    {
        public NavigationTests() => World.Clear();

        /// <summary>
        /// Two rooms side by side along x, from -20 to 20, each cut into two areas of 10 units;
        /// the rooms get the ids startRoomId and startRoomId + 1.
        /// </summary>
        internal static Transform BuildRoomsAndCharacter(int startRoomId, Vector3 start)
        {
            Transform character = null;
            Host.Build(() =>
            {
                World.Add<NavigationModule>();
                var rooms = World.Add<RoomsHolder>();
                // Size 40 across two rooms gives each room 20 units, and two areas per room give
                // 10 each. So x = -15 falls in room startRoomId, area 1; -5 in its area 2; and 5
                // in room startRoomId + 1, area 1.
                rooms._data = new RoomsData
                {
                    _transformRooms = rooms.transform,
                    _startRoomId = startRoomId,
                    _numRooms = new Vector3Int(2, 1, 1),
                    _numAreas = new Vector3Int(2, 1, 1),
                    _size = new Vector3(40, 5, 10),
                };
                character = new GameObject("Character").transform;
                character.position = start;
            });
            // Tracking starts only after the holders exist, so the first frame already finds them.
            NavigationModule.StartTracking(character);
            return character;
        }

        [Fact]
        public void MovingIsReportedAsAnAreaChangeInsideARoomAndAsARoomChangeBetweenRooms()
        {
            var character = BuildRoomsAndCharacter(410, new Vector3(-15, 0, 0));
            var changes = new List<string>();
            System.Action room = () => changes.Add($"room {NavigationModule.RoomId}:{NavigationModule.AreaIndex}");
            System.Action area = () => changes.Add($"area {NavigationModule.RoomId}:{NavigationModule.AreaIndex}");
            NavigationModule.OnRoomChanged += room;
            NavigationModule.OnAreaChanged += area;

            Host.Frame();
            character.position = new Vector3(-5, 0, 0);
            Host.Frame();
            // Less than a unit from the last tracked position: not looked at again.
            character.position = new Vector3(0.5f, 0, 0);
            Host.Frame();
            character.position = new Vector3(5, 0, 0);
            Host.Frame();
            // Outside every block the last room stays.
            character.position = new Vector3(50, 0, 0);
            Host.Frame();
            NavigationModule.OnRoomChanged -= room;
            NavigationModule.OnAreaChanged -= area;

            // Only three changes are reported: entering room 410, moving to area 2, and entering
            // room 411. The move to x = 50 reports nothing.
            Assert.Equal(new[] { "room 410:1", "area 410:2", "room 411:1" }, changes);
            // Distinct is used because these lists may repeat ids.
            Assert.Equal(new[] { 410, 411 }, NavigationModule.RoomsToObserve.Distinct().OrderBy(i => i));
            Assert.Equal(new[] { 1, 2 }, NavigationModule.NearbyAreas.Distinct().OrderBy(i => i));
        }

        [Fact]
        public void NearbyAreasAndRoomsAreTheAdjacentCellsOnlyOnceWhereAnAxisHasOneCell()
        {
            // The default area grid (10, 1, 4) in three rooms along z; the character stands in
            // area 12 (x 1, z 1) of the middle room.
            Transform character = null;
            Host.Build(() =>
            {
                World.Add<NavigationModule>();
                var rooms = World.Add<RoomsHolder>();
                // Only the room count is set, so the other grid values are defaults; with no start
                // room id the rooms are 1, 2 and 3.
                rooms._data = new RoomsData { _transformRooms = rooms.transform, _numRooms = new Vector3Int(1, 1, 3) };
                character = new GameObject("Character").transform;
                character.position = new Vector3(-50, 0, -2.5f);
            });
            NavigationModule.StartTracking(character);

            Host.Frame();

            // The expected indices fit x + 10 × z + 1: x 1, z 1 gives 12, and the neighbours x
            // 0–2, z 0–2 give the nine listed. y has a single cell, so nothing is counted twice.
            Assert.Equal(2, NavigationModule.RoomId);
            Assert.Equal(12, NavigationModule.AreaIndex);
            Assert.Equal(new[] { 1, 2, 3, 11, 12, 13, 21, 22, 23 }, NavigationModule.NearbyAreas.OrderBy(i => i));
            // The middle room's neighbours along z are rooms 1 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, NavigationModule.RoomsToObserve.OrderBy(i => i));
        }

        [Fact]
        public void TheTrackedLocationIsTheFirstTrackedZoneByOrderThatHoldsTheCharacter()
        {
            var character = BuildRoomsAndCharacter(420, new Vector3(-15, 0, 0));
            Host.Build(() =>
            {
                // Both zones are centred on the origin, since each zone's transform is its
                // holder's at the origin.
                LocationHolder Location(int id, int order, Vector3 size)
                {
                    var holder = World.Add<LocationHolder>();
                    holder._data = new LocationData
                    {
                        _locationId = id, _order = order, _isTracked = true,
                        _zone = new ZoneData { _transform = holder.transform, _bounds = new Bounds(Vector3.zero, size) },
                    };
                    return holder;
                }
                Location(31, 2, new Vector3(60, 10, 60));
                Location(32, 1, new Vector3(10, 10, 10));
            });
            var changed = 0;
            System.Action handler = () => changed++;
            NavigationModule.OnTrackedLocationChanged += handler;

            Host.Frame();
            // At x = -15 only location 31 holds the character; location 32 spans -5 to 5.
            Assert.Equal(31, NavigationModule.TrackedLocationId);
            character.position = new Vector3(-2, 0, 0);
            Host.Frame();
            // At x = -2 both zones hold the character, and 32 wins with the lower order, 1.
            Assert.Equal(32, NavigationModule.TrackedLocationId);
            character.position = new Vector3(-40, 0, 0);
            Host.Frame();
            NavigationModule.OnTrackedLocationChanged -= handler;

            // At x = -40 the character is outside both zones (31 spans -30 to 30), so the id is 0.
            // Each of the three moves raised the event once.
            Assert.Equal(0, NavigationModule.TrackedLocationId);
            Assert.Equal(3, changed);
        }
    }
}
