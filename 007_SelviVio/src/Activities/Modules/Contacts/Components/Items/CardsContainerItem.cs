/*
 * Holds a single instantiated copy of a card prefab for photo capture. Set creates and fills it,
 * enabling refits it to the container one frame later, and disabling destroys it so the next Set
 * starts fresh.
 */
using SelviVio.Activities.Modules.Contacts.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Contacts.Components.Items {
    public class CardsContainerItem : MonoBehaviour {

        //
        // PRIVATE
        //
        
        private CardItem CardItem { get; set; }
        
        [SerializeField]
        private Transform _transformContainer;
        
        public void Set(CardItem prefab, BaseCardData data) {
            CardItem = Instantiate(prefab, _transformContainer);
            CardItem.SetData(data);
        }

        private void OnEnable() {
            // Set must have run first, because CardItem is read here.
            CoroutinesUtil.CallNextFrame(this, CardItem.FitInParentByScale);
        }

        private void OnDisable() {
            if (CardItem != null) {
                Destroy(CardItem.gameObject);
                CardItem = null;
            }
        }
    }
}
