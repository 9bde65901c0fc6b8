/*
 * Exposes the serialized map popup as a static property set in Awake, so other code, such as the
 * gameplay screen, reaches it as GamePopups.Map once this Awake has run.
 */
using SelviVio.App.Screens.Game.Popups.Game.Map;
using SelviVio.App.Screens.Game.Popups.Voice.Decide;
using SelviVio.App.Screens.Game.Popups.Voice.Waiting;
using UnityEngine;

namespace SelviVio.App.Screens.Game.Popups.Game
{
    public class GamePopups : MonoBehaviour
    {
        [SerializeField] private MapPopupSubview _mapPopup;

        public static MapPopupSubview Map { get; private set; }

        private void Awake()
        {
            Map = _mapPopup;
        }
    }
}
