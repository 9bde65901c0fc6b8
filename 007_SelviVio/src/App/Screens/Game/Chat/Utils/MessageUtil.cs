/*
 * Fills a label with a message preview: cleared first, then set to the message text only for text
 * messages, so other kinds leave it empty.
 */
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using TMPro;

namespace SelviVio.App.Screens.Game.Chat.Utils
{
    public static class MessageUtil
    {
        // ---------------------------- Public methods ----------------------------
        public static void SetPreview(VisibleMessageData data, TextMeshProUGUI text)
        {
            text.text = string.Empty;

            if (data is TextVisibleData textData)
            {
                text.text = textData.Text;
            }
        }

    }
}
