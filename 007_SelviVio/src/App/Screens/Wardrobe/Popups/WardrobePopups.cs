/*
 * Publishes the popup assigned in the scene through a static property during Awake, so other
 * scripts can reach it without holding a reference.
 */
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe;
using UnityEngine;

namespace SelviVio.App.Screens.Wardrobe.Popups
{
    public class WardrobePopups : MonoBehaviour
    {
        public static WardrobePopupSubview Wardrobe { get; private set; }
        
        [SerializeField] private WardrobePopupSubview _wardrobePopup;

        private void Awake()
        {
            Wardrobe =_wardrobePopup;
        }

    }
}
