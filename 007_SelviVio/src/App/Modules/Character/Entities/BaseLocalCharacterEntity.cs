/*
 * Holds the state that the player's own avatar and other users' avatars share: the user id, the
 * bound PhotonView, the current avatar customization, and the last quad and animation states.
 * InitWith loads the user's avatar data and passes it to UpdateAvatarView. UpdateAvatarView
 * rebuilds the visual, looks up the CharacterQuad and animator again, then reapplies the
 * remembered quad and animation states so a rebuilt avatar keeps its pose. BindWith and Unbind
 * attach or detach a PhotonView and raise OnBindingStateChanged. The seat helpers set the pose and
 * SitTaken, and UpdateAnimation is virtual so subclasses can intercept animation changes.
 */
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.Core.Entities;
using SelviVio.Core.Model.Common.Data;
using SelviVio.Core.Model.Users.Interfaces;
using SelviVio.Core.Services.Network.Model.Interfaces;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces;
using Photon.Pun;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.CoreLib.Utils.UnityBased;
using System;
using SelviVio.Core.Model.Users;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Entities
{
    public abstract class BaseLocalCharacterEntity :
        BaseEntity,
        IUserIdProvider,
        IPhotonViewProvider

    {
        /// <summary>
        /// Starts with an empty handler, so the event is not null when nothing has subscribed.
        /// </summary>
        public event Action OnBindingStateChanged = () =>
        {
        };

        public int UserId { get; private set; }

        public PhotonView PhotonView { get; private set; }

        /// <summary>
        /// Starts as an empty instance so that the serialized-data overload has a target to convert
        /// into on its first call.
        /// </summary>
        private AvatarCustomizationData AvatarCustomization { get; set; } = new AvatarCustomizationData();

        public Vector3 Position => _transformCharacter.position;

        public Vector3 Forward => _transformCharacter.forward;

        protected bool SitTaken { get; private set; }

        protected CharacterState CurrentState { get; private set; }
        protected CharacterActionState CurrentActionState { get; private set; }

        private IAvatarProvider AvatarProvider => _avatarVisualizer;

        /// <summary>
        /// Used only to decide whether LOD thresholds are shrunk for this avatar.
        /// </summary>
        private bool IsMine => this is MyLocalCharacterEntity;
        /// <summary>
        /// Remembered so that an avatar rebuild can restore the quad: the seat helpers set it to 1
        /// when seated and 0 when freed.
        /// </summary>
        private int LastQuadState { get; set; }

        #region Unity events

        [SerializeField]
        protected AvatarVisualizer _avatarVisualizer;

        [SerializeField]
        protected CharacterPhotonObserver _characterPhotonObserver;

        [SerializeField]
        protected AnimationPhotonObserver _animationPhotonObserver;

        [SerializeField]
        protected Transform _transformCharacter;

        /// <summary>
        /// Looked up again on every UpdateAvatarView call and may be null when the avatar has no
        /// such child; UpdateQuadState checks for that.
        /// </summary>
        private CharacterQuad CharacterQuad { get; set; }

        #endregion

        public void InitWith(int userId)
        {
            UserId = userId;

            // UserId must be assigned first, because the avatar lookup is keyed by it.
            UpdateAvatarView(UsersModel.GetAvatar(UserId).Data);
        }
        
        public void UpdateAvatarView(AvatarSerializedData data)
        {
            // Converts into the held customization object instead of a new one, then shares the
            // rebuild path with the other overload.
            data.ConvertTo(AvatarCustomization);
            UpdateAvatarView(AvatarCustomization);
        }
        
        public void UpdateAvatarView(AvatarCustomizationData data)
        {
            AvatarCustomization = data;

            _avatarVisualizer.UpdateView(AvatarCustomization);

            // Must run after UpdateView so that the quad and animator come from the freshly
            // updated avatar.
            CharacterQuad = AvatarProvider.GameObject
                .GetComponentInChildren<CharacterQuad>();

            _animationPhotonObserver._animator = AvatarProvider.Animator;

            // Reapplying the stored quad and animation states restores the pose after a rebuild.
            // The animator must already be taken from the new avatar before UpdateAnimation writes
            // to it.
            ModifyLodIfMine();
            UpdateQuadState(LastQuadState);
            UpdateAnimation(CurrentState, CurrentActionState);
        }


        public virtual void BindWith(PhotonView photonView)
        {
            PhotonView = photonView;
            // Resets the observer's receiving-started state so that it starts over for the newly
            // bound view.
            _characterPhotonObserver.ResetReceivingStarted();

            TryCatchUtil.TryInvoke(OnBindingStateChanged);
        }

        public void Unbind()
        {
            PhotonView = null;

            TryCatchUtil.TryInvoke(OnBindingStateChanged);
        }

        public virtual void ApplyTeleported(Pose pose)
        {
            _transformCharacter.SetPose(pose);
        }

        public void ApplyTakeSeat(Pose sitPose)
        {
            _transformCharacter.SetPose(sitPose);
            SitTaken = true;
            // Quad state 1 marks the seated pose; ApplyFreeSeat sets it back to 0.
            UpdateQuadState(1);

            UpdateAnimation(CharacterState.SittingA, CharacterActionState.None);
        }

        public void ApplyFreeSeat()
        {
            SitTaken = false;
            // Leaves the animator untouched, so the caller has to pick the next animation state.
            UpdateQuadState(0);
        }

        protected virtual void UpdateAnimation(CharacterState state, CharacterActionState actionState)
        {
            // Stored so that avatar rebuilds can reapply the state and subclasses can compare
            // against it.
            CurrentState = state;
            CurrentActionState = actionState;

            // Both enums are written to the animator as integer parameters.
            AvatarProvider.Animator.SetInteger(AnimationParameters.PlayerStateId, (int)state);
            AvatarProvider.Animator.SetInteger(AnimationParameters.ActionStateId, (int)actionState);
        }

        private void UpdateQuadState(int state)
        {
            LastQuadState = state;

            if (CharacterQuad != null)
            {
                CharacterQuad.SetState(state);
            }
        }

        private void ModifyLodIfMine()
        {
            // Each transition height is multiplied by 0.35; for example, 0.5 becomes 0.175. The
            // own avatar therefore keeps each detail level until it fills a much smaller share of
            // the screen.
            if (IsMine)
            {
                var lods = AvatarProvider.GameObject.GetComponentsInChildren<LODGroup>();
                foreach (var lodGroup in lods)
                {
                    var localLod = lodGroup.GetLODs();

                    for (var i = 0; i < localLod.Length; i++)
                    {
                        localLod[i].screenRelativeTransitionHeight *= 0.35f;
                    }

                    // LOD is a struct, so changes to the array returned by GetLODs only take
                    // effect once the array is written back.
                    lodGroup.SetLODs(localLod);
                }
            }
        }
    }
}
