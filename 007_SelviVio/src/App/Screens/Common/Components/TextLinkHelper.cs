/*
 * Opens links in a TextMeshPro text on click: it finds the link under the pointer and passes its
 * link ID to NativeBrowsing.Show.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SelviVio.App.Screens.Common.Components
{
	public class TextLinkHelper : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private TextMeshProUGUI _text;

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			int linkIndex = TMP_TextUtilities.FindIntersectingLink(_text, eventData.position, eventData.pressEventCamera); 
			// FindIntersectingLink returns -1 when no link was hit, so such clicks do nothing.
			if (linkIndex >= 0)
			{
				TMP_LinkInfo linkInfo = _text.textInfo.linkInfo[linkIndex];
				string linkID = linkInfo.GetLinkID();
				NativeBrowsing.Show(linkID);
			}
		}
	}
}
