/*
 * Shows a message popup built from a content id and a button id when the object is enabled, when
 * it is disabled, or both, as the two flags select.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using UnityEngine;

namespace SelviVio.Activities.Components.Performers
{
    public class MessagePerformer : MonoBehaviour
    {
        [SerializeField] private bool _toPerformOnEnable = true;
        /// <summary>
        /// With both flags set, the same message is shown on enable and again on disable.
        /// </summary>
        [SerializeField] private bool _toPerformOnDisable;
        [SerializeField] private string _contentId;
        [SerializeField] private string _buttonId;

        #region MonoBehaviour

        private void OnEnable()
        {
            if (_toPerformOnEnable)
            {
                Perform();
            }
        }

        private void OnDisable()
        {
            if (_toPerformOnDisable)
            {
                Perform();
            }
        }

        #endregion

        #region Private

        private void Perform()
        {
            Message.Show(_contentId, _buttonId);
        }

        #endregion
    }
}
