/*
 * Abstract Firestore-mapped base for activity settings data that adds nothing to
 * ServerActivityData.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;

namespace SelviVio.Activities.Model.Data
{
    [FirestoreData]
    public abstract class BaseSettingsData : ServerActivityData
    {
    }
}
