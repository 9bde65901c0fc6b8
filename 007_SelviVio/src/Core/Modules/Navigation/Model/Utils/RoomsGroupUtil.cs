/*
 * Tests whether a room id is in a RoomsGroup by checking the explicit list first, then each
 * inclusive range. With a single range 10..12 and an empty list, 11 gives true and 13 gives false.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Utils {
    using Data;

    public static class RoomsGroupUtil {
        public static bool Contains(RoomsGroup group, int roomId) {
            if (group._rooms.Contains(roomId)) {
                return true;
            }

            foreach (var range in group._roomRanges) {
                if (roomId >= range._start && roomId <= range._end) {
                    return true;
                }
            }

            return false;
        }
    }
}
