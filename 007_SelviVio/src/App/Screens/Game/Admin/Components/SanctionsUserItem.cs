/*
 * Shows exactly one of two objects, the "on" one while the user is under sanctions and the "off"
 * one otherwise.
 */
using UnityEngine;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public class SanctionsUserItem : BaseUserItem
    {
        [SerializeField]
        private GameObject _gameObjectSanctionsOn = default;

        [SerializeField]
        private GameObject _gameObjectSanctionsOff = default;

        public void UpdateState(bool isUnderSanctions)
        {
            _gameObjectSanctionsOn.SetActive(isUnderSanctions);
            _gameObjectSanctionsOff.SetActive(!isUnderSanctions);
        }
    }
}
