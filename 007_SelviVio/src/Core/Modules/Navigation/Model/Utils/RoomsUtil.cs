/*
 * Maps world positions to room ids and area indices inside a RoomsData box, and maps them back
 * again. In the unscaled local space of _transformRooms the box is a grid of _numAreas × _numRooms
 * cells per axis. A cell coordinate splits into a room coordinate (the quotient) and an area
 * coordinate (the remainder). Room ids count from _startRoomId and area indices from 1, both
 * flattened x-fastest, then y, then z. NavigationModule calls TryTrackPosition, then
 * GetNearbyAreas and GetRoomsToObserve; GetRandomPosition turns an id pair back into a floor
 * point.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Utils {
    using System.Collections.Generic;
    using PrinoNo.CoreLib.Constants;
    using PrinoNo.CoreLib.Utils.UnityBased;
    using DataHolders;
    using SelviVio.Core.Constants;
    using UnityEngine;

    public static class RoomsUtil {
        /// <summary>
        /// Areas are numbered from 1 within each room, so index 1 is a room's first cell.
        /// </summary>
        private const int StartArea = 1;
        
        /// <summary>
        /// Returns false with both outputs at -1 when the point is outside the box; otherwise it
        /// fills in the room id and the area index.
        /// </summary>
        public static bool TryTrackPosition(Vector3 position, RoomsData data, out int roomId, out int areaIndex) {
            roomId    = -1;
            areaIndex = -1;

            var size          = data._size;
            var offsetY       = data._offsetY;
            var localPosition = data._transformRooms.ToLocalUnscaled(position);
            
            // The box spans -size/2..size/2 on x, tested as 2·local against size; the bounds are
            // inclusive.
            if (localPosition.x * 2f < -size.x || localPosition.x * 2f > size.x) {
                return false;
            }
            
            // Along y the box starts at offsetY instead of being centred.
            if (localPosition.y < offsetY || localPosition.y > offsetY + size.y) {
                return false;
            }
            
            if (localPosition.z * 2f < -size.z || localPosition.z * 2f > size.z) {
                return false;
            }
            
            var numAreaXyz   = data._numAreas;
            var numRoomXyz   = data._numRooms;
            var numAreaRoom  = numAreaXyz * numRoomXyz;
            var numAreaRoomX = numAreaRoom.x;
            var numAreaRoomY = numAreaRoom.y;
            var numAreaRoomZ = numAreaRoom.z;

            // Cell index per axis from the point's fraction across the box, clamped so that a
            // point on the max face lands in the last cell. With size.x 150 and 10×1 cells, local
            // x 30 gives 10·(0.2+0.5) = 7.
            var worldAreaRoomX = (int) Mathf.Clamp(numAreaRoomX * (localPosition.x        / size.x + 0.5f),      0, numAreaRoomX - 1);
            var worldAreaRoomY = (int) Mathf.Clamp(numAreaRoomY * ((localPosition.y - offsetY) / size.y),          0, numAreaRoomY - 1);
            var worldAreaRoomZ = (int) Mathf.Clamp(numAreaRoomZ * (localPosition.z        / size.z + 0.5f),      0, numAreaRoomZ - 1);

            // The remainder is the area inside a room. With 10 areas and 2 rooms along x, cell 13
            // is area 3 of room 1.
            var areaX = worldAreaRoomX % numAreaXyz.x;
            var areaY = worldAreaRoomY % numAreaXyz.y;
            var areaZ = worldAreaRoomZ % numAreaXyz.z;

            var roomX = worldAreaRoomX / numAreaXyz.x;
            var roomY = worldAreaRoomY / numAreaXyz.y;
            var roomZ = worldAreaRoomZ / numAreaXyz.z;
            
            // With _numAreas (10,1,4), area (7,0,2) gives 1 + 7 + 0 + 10·1·2 = 28.
            areaIndex = StartArea + GetIndexOffset(numAreaXyz, areaX, areaY, areaZ);
            roomId    = GetRoomId(data._startRoomId, numRoomXyz, roomX, roomY, roomZ);

            return true;
        }

        /// <summary>
        /// Flattens a room coordinate x-fastest and adds it to the starting id.
        /// </summary>
        public static int GetRoomId(int startRoomId, Vector3Int numRooms, int roomX, int roomY, int roomZ) {
            return startRoomId + GetIndexOffset(numRooms, roomX, roomY, roomZ);
        }
        
        /// <summary>
        /// Neighbours come only from the same room; valid indices run from 1 to the product of
        /// _numAreas.
        /// </summary>
        public static void GetNearbyAreas(RoomsData data, int areaIndex, List<int> result) {
            GetNearby(data._numAreas, StartArea, areaIndex, result);
        }
        
        /// <summary>
        /// With useNearby the result is the room plus its grid neighbours among this box's ids;
        /// otherwise it is only the room itself.
        /// </summary>
        public static void GetRoomsToObserve(RoomsData data, int roomId, bool useNearby, List<int> result) {
            if (useNearby) {
                GetNearby(data._numRooms, data._startRoomId, roomId, result);
            }
            else {
                result.Clear();
                result.Add(roomId);
            }
        }

        /// <summary>
        /// Tries up to numTry random columns inside the area. Each ray runs from the area's top
        /// face to its bottom face, and the first one hitting the Floor layer gives the result; a
        /// ray whose first hit is another layer in the mask counts as a miss. After the last miss
        /// it returns that column's midpoint, and a numTry of 0 or less gives Vector3.zero.
        /// </summary>
        public static Vector3 GetRandomPosition(RoomsData rooms, int roomId, int areaIndex,
                                                float randomness, int numTry) {
            var layerMask = Layers.TriggerBlockers | Layers.FloorMask | Layers.CharactersMask;

            for (var counter = 0; counter < numTry; counter++) {
                // volume bounds the x and z offsets passed to RandomUtil.GetRandomPlusMinus, in
                // area units where ±0.5 is the area's edge.
                var volume = randomness / 2f;
                
                var valueX = RandomUtil.GetRandomPlusMinus(volume);
                var valueZ = RandomUtil.GetRandomPlusMinus(volume);

                // Same x and z at y +0.5 and -0.5, so the ray spans the area's full height.
                var top    = GetPosition(rooms, roomId, areaIndex, new Vector3(valueX,  0.5f, valueZ));
                var bottom = GetPosition(rooms, roomId, areaIndex, new Vector3(valueX, -0.5f, valueZ));

                var different = bottom - top;
                
                var direction = different.normalized;
                var maxDistance = different.magnitude;

                if (Physics.Raycast(top, direction, out var hitInfo, maxDistance, 
                                                            layerMask) && hitInfo.collider.gameObject.layer == Layers.Floor) {
                    return hitInfo.point;
                }

                // On the final try the column centre is returned, whether or not it touches a
                // floor.
                if (counter == numTry - 1) {
                    return (top + bottom) / 2f;
                }
            }

            return Vector3.zero;
        }

        #region Private
        /// <summary>
        /// Reverses the cell calculation in TryTrackPosition. The global cell coordinate plus the
        /// offset shifted by CoreLibValues.Half3 is scaled by size over the cell count, then placed
        /// so x and z are centred and y starts at offsetY.
        /// </summary>
        public static Vector3 GetPosition(RoomsData data, Vector3Int roomXyz, Vector3Int areaXyz, Vector3 normalized) {
            var numAreaXyz = data._numAreas;
            var numRoomXyz = data._numRooms;
            var offsetY    = data._offsetY;
            var size       = data._size;
            var numAreaRoom = numAreaXyz * numRoomXyz;

            var worldAreaRoomXYZ = roomXyz * numAreaXyz + areaXyz;
            
            var fractionValue = normalized + CoreLibValues.Half3 + worldAreaRoomXYZ;
            
            var localX = -size.x / 2f + size.x * fractionValue.x / numAreaRoom.x;
            var localY = offsetY + size.y * fractionValue.y / numAreaRoom.y;
            var localZ = -size.z / 2f + size.z * fractionValue.z / numAreaRoom.z;

            var value = new Vector3(localX, localY, localZ);

            return data._transformRooms.ToWorldUnscaled(value);
        }

        private static Vector3 GetPosition(RoomsData data, int roomId, int areaIndex, Vector3 normalized) {
            // Ids are made relative to their starts, reversing GetRoomId and the 1-based area
            // numbering.
            var roomXyz = GetXyz(data._numRooms, roomId - data._startRoomId);
            var areaXyz = GetXyz(data._numAreas, areaIndex - StartArea);
            
            return GetPosition(data, roomXyz, areaXyz, normalized);
        }

        private static int GetIndexOffset(Vector3Int num, int x, int y, int z) {
            // x-fastest flattening: x + X·y + X·Y·z; the z count only bounds the valid range and
            // is not used in the formula.
            return x + num.x * y + num.x * num.y * z;
        }

        private static Vector3Int GetXyz(Vector3Int num, int indexOffset) {
            // Reverses GetIndexOffset. With num (10,1,4), offset 27 gives z 2 and remainder 7, so
            // y is 0 and x is 7.
            var worldRoomZ    = indexOffset / (num.x * num.y);
            var modulusByRoom = indexOffset % (num.x * num.y);
            var worldRoomY    = modulusByRoom / num.x;

            return new Vector3Int(modulusByRoom % num.x, worldRoomY, worldRoomZ);
        }

        /// <summary>
        /// Collects the 3x3x3 neighbours of index i by linear offset, not stepping along x or y where
        /// its count is 1, keeping only those in start..end; at a row edge this wraps to the other
        /// side rather than skipping.
        /// </summary>
        private static void GetNearby(Vector3Int num, int start, int i, ICollection<int> result) {
            var numAreaRoomX = num.x;
            var numAreaRoomY = num.y;
            var numAreaRoomZ = num.z;
            // Last valid id; start 1 with counts (10,1,4) gives 40.
            var end = start + numAreaRoomX * numAreaRoomY * numAreaRoomZ - 1;
                
            result.Clear();
                
            // With counts (10,1,4), start 1 and i 1, the result is 10, 1, 11, 2, 12; the 10 comes
            // from x -1 and z +1.
            for (var x = -1; x <= 1; x++) {
                // With a count of 1, an x step of ±1 equals a whole y step and would add ids that
                // are not true neighbours.
                if (numAreaRoomX == 1 && x != 0) {
                    continue;
                }

                for (var y = -1; y <= 1; y++) {
                    if (numAreaRoomY == 1 && y != 0) {
                        continue;
                    }

                    for (var z = -1; z <= 1; z++) {
                        var indexOffset = GetIndexOffset(num, x, y, z);
                        var areaIndex = indexOffset + i;
                        
                        // Only the id range is checked; the zero offset adds i itself when it is
                        // in range.
                        if (areaIndex >= start && areaIndex <= end) {
                            result.Add(areaIndex);
                        }
                    }
                }
            }
        }
#endregion
    }
}
