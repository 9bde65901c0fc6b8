/*
 * Keeps ActivitiesStatesModel in step with the shared ActivitiesData record under id 5. On enable,
 * it applies the record SharedModel already holds and subscribes to ActivitiesData events. On
 * Start, it asks CommunicationSystem to request the record until success (with a 5f argument) and
 * to keep re-requesting it every interval. Each record received later is handed straight to
 * HandleActivitiesStates.
 */
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Model;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Systems.Communication.Model.Enumerations;

namespace SelviVio.Activities.Modules
{
    public class CoreActivitiesModule : BaseActivitiesModule<CoreActivitiesModule>
    {
        /// <summary>
        /// ActivitiesAdminSubview writes the shared record under the same id, so both classes work
        /// on one ActivitiesData.
        /// </summary>
        private const int ActivitiesDataId = 5;
        
        protected override void OnEnable()
        {
            base.OnEnable();

            HandleGamesStates();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            RemoveHandlers();
        }
        
        protected void Start()
        {
            CommunicationSystem.RequestSharedUntilSuccess<ActivitiesData>(ActivitiesDataId, 5f);
            CommunicationSystem.RequestSharedPermanently<ActivitiesData>(ActivitiesDataId, RequestPermanentlyKind.EveryInterval);
        }

        //__________________________________________________________________________________________
        private static void AddHandlers()
        {
            SharedModel.DataEvents.AddHandler<ActivitiesData>(GamesDataHandler);
        }

        private static void RemoveHandlers()
        {
            SharedModel.DataEvents.RemoveHandler<ActivitiesData>(GamesDataHandler);
        }
        
        private static void GamesDataHandler(ActivitiesData data)
        {
            HandleGamesStates(data);
        }

        private static void HandleGamesStates(ActivitiesData data = null)
        {
            // A null argument comes from OnEnable, where no event has delivered data yet, so the
            // record is taken from SharedModel instead.
            if (data == null)
            {
                data = SharedModel.GetOrInitServer<ActivitiesData>(ActivitiesDataId);
            }

            ActivitiesStatesModel.HandleActivitiesStates(data);
        }
    }
}
