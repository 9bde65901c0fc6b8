/*
 * Subclasses receive toggle changes only between OnEnable and OnDisable, so overrides of either
 * must call base to keep the listener added and removed in pairs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Components.Toggles
{
    /// <summary>
    /// A toggle whose changes go to HandleValueChanged while the item is enabled.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public abstract class BaseToggleItem : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;

        /// <summary>
        /// Falls back to the Toggle on this object when the field is unset, and caches it for later
        /// calls.
        /// </summary>
        protected Toggle Toggle => _toggle != null ? _toggle : _toggle = GetComponent<Toggle>();

        protected abstract void HandleValueChanged(bool value);

        protected virtual void OnEnable()
        {
            Toggle.onValueChanged.AddListener(HandleValueChanged);
        }

        protected virtual void OnDisable()
        {
            Toggle.onValueChanged.RemoveListener(HandleValueChanged);
        }
    }
}
