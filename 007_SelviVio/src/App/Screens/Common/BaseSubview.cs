/*
 * Base for dismissible subviews: clicking the optional background button deactivates the object,
 * and every disable, whatever its cause, raises OnHide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common
{
    public abstract class BaseSubview : MonoBehaviour
    {
        [SerializeField]
        protected Button        _buttonBackground;

        /// <summary>
        /// The empty default delegate lets OnDisable invoke it without a null check when nobody
        /// subscribed.
        /// </summary>
        public event Action     OnHide = delegate { };

        /// <summary>
        /// Overrides must call base.Awake, or the background button never gets its listener.
        /// </summary>
        protected virtual void Awake()
        {
            InitBackgroundButtonHandler();
        }

        protected virtual void OnDisable()
        {
            OnHide();
        }

        protected void Hide()
        {
            gameObject.SetActive(false);
        }

        private void InitBackgroundButtonHandler()
        {
            if (_buttonBackground != null)
                _buttonBackground.onClick.AddListener(Hide);
        }
    }
}
