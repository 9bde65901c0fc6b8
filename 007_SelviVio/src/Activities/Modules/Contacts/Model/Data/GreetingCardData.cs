/*
 * A Firestore data type that marks a card as a greeting card.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Contacts.Model.Data {
    [FirestoreData]
    public class GreetingCardData : BaseCardData {
        
    }
}
