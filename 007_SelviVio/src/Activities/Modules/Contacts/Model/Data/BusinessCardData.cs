/*
 * A Firestore data type that marks a card as a business card.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Contacts.Model.Data {
    [FirestoreData]
    public class BusinessCardData : BaseCardData {
        
    }
}
