/*
 * Converts between numeric room ids and Photon room names, written as decimal strings.
 */
namespace SelviVio.Core.Services.Network.Model.Utils
{
    public static class RoomUtil
    {
        public static string GetRoomName(int roomId) => roomId.ToString();
        public static int GetRoomId(string roomName) => int.Parse(roomName);
    }
}
