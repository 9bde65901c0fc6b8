/*
 * One selectable avatar tile in the wardrobe list. Set stores the avatar, the shared large preview
 * image and a selection callback, then loads the avatar's sprite asynchronously. When its toggle
 * turns on, the tile copies its sprite to the preview and reports the avatar. Disabling clears
 * both images and releases the sprite asset.
 */
using System;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AddressablesLib.Model.Utils;

namespace SelviVio.App.Screens.Wardrobe.Popups.Wardrobe.Components
{
    public class AvatarItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Toggle _toggle;

        public AvatarPrefabHolder Avatar { get; private set; }

        private Action<AvatarPrefabHolder> _onSelectedHandler;
        private Image _imageChoice;

        public void Set(AvatarPrefabHolder avatar, Image imageChoice, Action<AvatarPrefabHolder> onSelectedHandler)
        {
            Avatar = avatar;
            _imageChoice = imageChoice;
            _onSelectedHandler = onSelectedHandler;
            AddressablesUtil.LoadAssetAsync<Sprite>(Avatar._data._spriteReference, gameObject, SetSprite);
        }

        public void SetSelected(bool isSelected)
        {
            _toggle.isOn = isSelected;
        }

        private void Awake()
        {
            // The listener is added once in Awake, so a pooled item reused through Set keeps one
            // listener. That listener reads the Avatar and callback from the latest Set.
            _toggle.onValueChanged.AddListener(value =>
            {
                if (value)
                {
                    _imageChoice.sprite = _image.sprite;
                    _onSelectedHandler?.Invoke(Avatar);
                }
            });
        }

        private void OnDisable()
        {
            _image.sprite = null;
            // The preview image is shared by all items, so disabling any item clears it.
            _imageChoice.sprite = null;
            Avatar._data._spriteReference.ReleaseAsset();
        }

        private void SetSprite(Sprite sprite)
        {
            _image.sprite = sprite;
            // The sprite can arrive after the item was already selected, so the preview is filled
            // in at that point too.
            if (_toggle.isOn)
            {
                _imageChoice.sprite = sprite;
            }
        }
    }
}
