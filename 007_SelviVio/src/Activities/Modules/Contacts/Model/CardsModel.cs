/*
 * Connects card buttons, card activities and the cards HUD by card data type. Activities register
 * as the prefab provider for their type, and buttons raise OnWantStartPreparing with a type and
 * target user id for the HUD to handle.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Activities.Modules.Contacts.Model.Interfaces;

namespace SelviVio.Activities.Modules.Contacts.Model {
    public static class CardsModel {

        //
        // EVENTS
        //

        public static event Action<Type, int> OnWantStartPreparing = (type, userId) => { };
        
        //
        // PUBLIC
        // 
        
        public static void Register<T>(ICardsProvider provider) where T : BaseCardData {
            ProviderByType[typeof(T)] = provider;
        }

        public static ICardsProvider GetCardsProvider<T>() where T : BaseCardData {
            // Throws KeyNotFoundException until an activity for T has registered.
            return ProviderByType[typeof(T)];
        }

        public static void DispatchWantStartPreparing<T>(int userId) where T : BaseCardData {
            OnWantStartPreparing(typeof(T), userId);
        }

        //
        // PRIVATE
        // 
        
        private static readonly Dictionary<Type, ICardsProvider> ProviderByType = new Dictionary<Type, ICardsProvider>();
    }
}
