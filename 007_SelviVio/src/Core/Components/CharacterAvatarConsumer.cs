/*
 * Base for components that react to the avatar of an IAvatarProvider found on this object or a
 * parent. Subclasses implement ConsumeCharacterAvatar, which runs on every enable and on each
 * avatar change while the component is active.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Core.Components
{
    public abstract class CharacterAvatarConsumer : MonoBehaviour
    {
        protected IAvatarProvider AvatarProvider { get; private set; }

        protected virtual void Awake()
        {
            AvatarProvider = GetComponentInParent<IAvatarProvider>();
            AvatarProvider.OnAvatarChanged += AvatarChangedHandler;
        }

        protected virtual void OnEnable()
        {
            ConsumeCharacterAvatar();
        }

        /// <summary>
        /// Unsubscribes so the provider stops calling into a destroyed component.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (AvatarProvider != null)
                AvatarProvider.OnAvatarChanged -= AvatarChangedHandler;
        }

        private void AvatarChangedHandler()
        {
            if (isActiveAndEnabled)
                ConsumeCharacterAvatar();
        }

        protected abstract void ConsumeCharacterAvatar();
    }
}
