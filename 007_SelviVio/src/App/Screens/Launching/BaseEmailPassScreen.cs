/*
 * Base for screens with email and password fields. Each time the screen is enabled, it refills
 * both fields from the last typed values that all launch screens share. A toggle switches the
 * password field between masked and plain text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Utils;

namespace SelviVio.App.Screens.Launching
{
    public abstract class BaseEmailPassScreen : BaseLaunchingScreen
    {
        [SerializeField] protected Toggle _toggleShowPass;
        [SerializeField] protected TMP_InputField _inputFieldEmail;
        [SerializeField] protected TMP_InputField _inputFieldPass;

        protected virtual void Awake()
        {
            _toggleShowPass.onValueChanged.AddListener(ShowPassHandler);
            // The listener only runs on later toggle changes, so the masked state is applied once
            // here at start.
            ShowPassHandler(false);
        }

        protected virtual void OnEnable()
        {
            _inputFieldEmail.text = LastInputEmail;
            _inputFieldPass.text = LastInputPassword;
            _toggleShowPass.isOn = false;
        }

        private void ShowPassHandler(bool value)
        {
            _inputFieldPass.contentType = value ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
            // Passes the password field to the library helper with this component and a count of
            // 3, once the content type is set.
            _inputFieldPass.SelectAfterFrames(this, 3);
        }
    }
}
