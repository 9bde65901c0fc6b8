/*
 * A network-spawned proxy that links a PhotonView to a local character entity. On Start it reuses
 * the owner's existing local character or creates one, and binds the view to it. It then places
 * itself under that character at zero local pose, so the local character carries the pose from
 * then on. On destroy it unbinds whichever local character it bound, but does not destroy that
 * character.
 */
using SelviVio.Core.Entities;
using SelviVio.Core.Model.Users;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Modules.Character.Entities
{
    public class NetworkCharacterEntity : BaseListedEntity<NetworkCharacterEntity>
    {
        #region Unity events
        [SerializeField]
        private PhotonView _photonView;
        #endregion

        private bool _isMine;
        private MyLocalCharacterEntity _myLocalCharacter;
        private OtherLocalCharacterEntity _otherLocalCharacter;

        protected override void Awake()
        {
            base.Awake();

            // Starts the view with an empty observed-components list whenever this object wakes.
            _photonView.ObservedComponents = new List<Component>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UnbindLocalCharacter();
        }

        #region Unity events

        private void Start()
        {
            InitValues();
            InitLocalCharacter();
        }

        #endregion

        private void InitValues()
        {
            // Ownership is read once at Start and decides which kind of local character is used.
            _isMine = _photonView.IsMine;
        }

        private void InitLocalCharacter()
        {
            if (_isMine)
            {
                _myLocalCharacter = this
                    .InitLocalCharacter<MyLocalCharacterEntity>(
                        CharacterModule.GetMyLocalCharacter, CharacterModule.CreateMyLocalCharacter);
            }
            else
            {
                _otherLocalCharacter = this
                    .InitLocalCharacter<OtherLocalCharacterEntity>(
                        () => CharacterModule.GetOtherLocalCharacter(GetUserId()), CharacterModule.CreateOtherCharacter);
            }
        }

        private T InitLocalCharacter<T>(System.Func<T> getExistent, System.Func<int, T> funcCreate) where T : BaseLocalCharacterEntity
        {
            var localCharacterExistent = getExistent();
            var localCharacter = localCharacterExistent == null ? funcCreate(GetUserId()) : localCharacterExistent;

            var transformNetworkCharacter = transform;
            var transformLocalCharacter = localCharacter.transform;
            // A newly created character takes the network object's spawn pose, while an existing
            // one keeps its own pose.
            var characterPose = (localCharacterExistent == null ?
                transformNetworkCharacter : transformLocalCharacter).GetPose();

            // Binding happens before the reparenting steps, so the character already holds the
            // view when its pose is set.
            localCharacter.BindWith(_photonView);

            // 1. Temporary set child NetworkCharacter of LocalCharacter
            // to keep original position of LocalCharacter GameObject
            transformNetworkCharacter.SetParent(transformLocalCharacter, false);
            // 2. Prevent position changing of NetworkCharacter, because it should transfer position to LocalCharacter
            transformNetworkCharacter.SetLocalPose(Pose.identity);
            // 3. Direct transfer position from NetworkCharacter GameObject to LocalCharacter GameObject
            transformLocalCharacter.SetPose(characterPose);

            return localCharacter;
        }

        private void UnbindLocalCharacter()
        {
            if (_myLocalCharacter != null)
            {
                _myLocalCharacter.Unbind();
            }

            if (_otherLocalCharacter != null)
            {
                _otherLocalCharacter.Unbind();
            }
        }

        private int GetUserId()
        {
            // The owner's string user id is parsed as an integer; int.Parse throws on text that is
            // not a number.
            var userId = int.Parse(_photonView.Owner.UserId);
            return userId;
        }
    }
}
