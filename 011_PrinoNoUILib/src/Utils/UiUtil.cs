using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace PrinoNo.UILib.Utils
{
    public static class UiUtil
    {
        private const int DefaultFrames = 3;

        /// <summary>
        /// Scrolls to the end once the new content has been laid out, a few frames later.
        /// </summary>
        public static void ScrollAfterFrames(ScrollRect scrollRect, MonoBehaviour holder, int frames)
        {
            holder.CallAfterFrames(() => scrollRect.verticalNormalizedPosition = 0f, frames);
        }

        public static void SelectAfterFrames(this TMP_InputField inputField, MonoBehaviour holder, int frames)
        {
            holder.CallAfterFrames(() =>
            {
                inputField.Select();
                inputField.ActivateInputField();
            }, frames);
        }

        /// <summary>
        /// On mobile, selecting would pop up the keyboard unasked, so nothing is done there.
        /// </summary>
        public static void SelectAfterFramesIfNotMobile(this TMP_InputField inputField, MonoBehaviour holder, int frames = DefaultFrames)
        {
            if (!ApplicationUtil.IsMobileCompilationPlatform)
                inputField.SelectAfterFrames(holder, frames);
        }
    }
}
