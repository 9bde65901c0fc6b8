/*
 * On-screen log panel. The static Log method writes each message to the Unity console and queues
 * it for the enabled instance. In Update, the instance prepends queued messages to a UI Text,
 * numbered from a shared static counter. It then trims the text to a line limit and a character
 * limit, so the newest entries stay at the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace PrinoNo.AssFramework.App.Modules.Debug.Components
{
    [AddComponentMenu("PrinoNo/LogHelper")]
    public class LogHelper : MonoBehaviour
    {
        private static LogHelper _instance;

        /// <summary>
        /// Static counter that only advances when a queued message is drawn.
        /// </summary>
        private static int _logNumber;

        [SerializeField]
        private Text _text;

        [SerializeField]
        private int _maxLength = 300;

        [SerializeField]
        private int _maxLines = 5;

        private readonly List<string> _toLogList = new();


        public static void Log(string text)
        {
            // With no enabled instance, the message reaches only the console and is not queued or
            // numbered.
            if (_instance) _instance._toLogList.Add(text);
            UnityEngine.Debug.Log(text);
        }


        private void OnEnable()
        {
            _instance = this;
        }

        private void Update()
        {
            // LogImpl reads _instance, which is this component while it is enabled.
            _toLogList.ForEach(LogImpl);

            _toLogList.Clear();
        }

        private void OnDisable()
        {
            _instance = null;
        }


        private static void LogImpl(string text)
        {
            var countString = _logNumber++;
            // No separator is inserted before the old text, so entries fall on separate lines only
            // where the message itself contains '\n'.
            var logString = $"{countString}: {text}{_instance._text.text}";

            var array = logString.Split(new[] { '\n' }, StringSplitOptions.None);
            // Keeps the first _maxLines lines, which are the newest. For example, with a limit of
            // 5, a 7-line text loses its last 2 lines.
            logString = string.Join("\n", array, 0, Mathf.Min(array.Length, _instance._maxLines));

            // Then cuts to _maxLength characters, which may split a line.
            _instance._text.text = logString.Substring(0, Mathf.Min(_instance._maxLength, logString.Length));
        }
    }
}
