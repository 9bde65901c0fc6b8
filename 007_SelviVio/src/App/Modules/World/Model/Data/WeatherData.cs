/*
 * Server-shared record with id 3 that DayNightPerformer turns into the current hour: StartHour
 * plus the hours elapsed since ServerTime times Speed, wrapped at 24.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class WeatherData : ServerSharedData
    {
        [FirestoreProperty]
        public double ServerTime { get; set; }

        [FirestoreProperty]
        public float StartHour { get; set; } = 10f;

        /// <summary>
        /// At the default of 1, one real hour advances the clock by one hour.
        /// </summary>
        [FirestoreProperty]
        public float Speed { get; set; } = 1f;

        public WeatherData()
        {
            DataId = 3;
        }
    }
}
