/*
 * Writes Photon's counts of all players, players in rooms and players on the master server into a
 * UI text every frame.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Components
{
	public class StatsHelper : MonoBehaviour
	{
		private const string TextFormat = "Stats: Players: {0}\nPlayers in Rooms: {1}\nPlayers not in Rooms: {2}\n";

		[SerializeField]
		private Text _textStats;

		private void Update()
		{
			int playersCount = PhotonNetwork.CountOfPlayers;
			int playersInRoomsCount = PhotonNetwork.CountOfPlayersInRooms;
			int playersInMasterCount = PhotonNetwork.CountOfPlayersOnMaster;

			_textStats.text = string.Format(TextFormat, playersCount, playersInRoomsCount, playersInMasterCount);
		}
	}
}
