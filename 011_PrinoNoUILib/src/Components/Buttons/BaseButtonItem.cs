using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Components.Buttons
{
    /// <summary>
    /// A button whose clicks go to HandleClick while the item is enabled.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class BaseButtonItem : MonoBehaviour
    {
        [SerializeField] private Button _button;

        protected Button Button => _button != null ? _button : _button = GetComponent<Button>();

        protected abstract void HandleClick();

        protected virtual void OnEnable()
        {
            Button.onClick.AddListener(HandleClick);
        }

        protected virtual void OnDisable()
        {
            Button.onClick.RemoveListener(HandleClick);
        }
    }
}
