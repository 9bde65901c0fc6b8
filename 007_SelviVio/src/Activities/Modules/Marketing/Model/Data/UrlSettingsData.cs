/*
 * Firestore-mapped settings holding a URL, a popup text id, an integer browser code and a popup
 * flag, with BrowserKind exposing the code as the enum.
 */
using Firebase.Firestore;
using SelviVio.Activities.Modules.Marketing.Model.Enumerations;
using SelviVio.Activities.Model.Data;


namespace SelviVio.Activities.Modules.Marketing.Model.Data {
	[FirestoreData]
	public class UrlSettingsData : BaseSettingsData {
		[FirestoreProperty]
		public string Url { get; set; } = string.Empty;
		[FirestoreProperty]
		public string PopupTextId { get; set; } = string.Empty;
		[FirestoreProperty]
		public int Browser { get; set; } = 1;
		[FirestoreProperty]
		public bool ToShowPopup { get; set; } = true;

		/// <summary>
		/// Not a FirestoreProperty, so it is computed from Browser rather than stored; the cast
		/// does not check that the integer is a defined enum value.
		/// </summary>
		public BrowserKind BrowserKind => (BrowserKind)Browser;
	}
}
