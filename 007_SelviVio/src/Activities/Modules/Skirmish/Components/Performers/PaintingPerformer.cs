/*
 * Applies paint to a character avatar according to the hit count stored in that user's universal
 * session. Painting begins once the avatar is available: the user id provider is set up, the
 * avatar's skinned renderers are prepared, session updates are subscribed to, and the current
 * session is applied at once. Disabling unsubscribes and restores the original look.
 * _wasPaintingBegun keeps begin and finish paired.
 */
using System.Collections.Generic;
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Activities.Modules.Skirmish.Model.Utils;
using SelviVio.Core.Components;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Model.Users.Interfaces;
using SelviVio.Core.Model.Users.Utils;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using UnityEngine;

namespace SelviVio.Activities.Modules.Skirmish.Components.Performers {

    public class PaintingPerformer : CharacterAvatarConsumer {
        [SerializeField] private UserIdProviderMode _userIdProviderMode = UserIdProviderMode.UseProviderInParent;
        [SerializeField] private Texture2D _textureDetail;
        [SerializeField] private List<Texture2D> _texturesDetailMask;
        [SerializeField] private ActivityIdProvider _activityIdProvider;
        
        private IUserIdProvider _userIdProvider;
        private bool _wasPaintingBegun;
        private SkinnedMeshRenderer[] _renderers;
        private PaintingData _paintingData;

        /// <summary>
        /// Sessions whose Long equals this id belong to the current run of the activity.
        /// </summary>
        private long ActivityStartId => ActivitiesUtil.GetActivityStartId(_activityIdProvider.ActivityId);
        private int UserId => _userIdProvider.UserId;

        protected override void ConsumeCharacterAvatar() {
            BeginPaintingIfNeed();
        }

        private void OnDisable() {
            FinishPaintingIfNeed();
        }

        private void BeginPaintingIfNeed() {
            if (!_wasPaintingBegun) {
                BeginPainting();
                _wasPaintingBegun = true;
            }
        }
        
        private void FinishPaintingIfNeed() {
            if (_wasPaintingBegun) {
                FinishPainting();
                _wasPaintingBegun = false;
            }
        }

        private void BeginPainting() {
            InitValues();
            AddHandlers();
            
            // Applies state already present before the subscription, since the handler only sees
            // later updates.
            Handle(UsersModel.GetUniversalSession(UserId));
        }
        
        private void FinishPainting() {
            RemoveHandlers();

            PaintingUtil.RestoreOrigin(_paintingData);
        }

        private void InitValues() {
            _userIdProvider = UserIdProviderUtil.InitUserIdProviderFor(gameObject, _userIdProviderMode);
            
            // Painting data is built only on the first begin and reused afterwards, while the user
            // id provider is reinitialized each time.
            if (_paintingData == null) {
                _renderers = AvatarProvider.GameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
                _paintingData = PaintingUtil.InitFor(_renderers, _textureDetail, _texturesDetailMask);
            }
        }

        private void AddHandlers() {
            UsersModel.DataEvents.AddHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
        }
        
        private void RemoveHandlers() {
            UsersModel.DataEvents.RemoveHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
        }

        private void UniversalSessionUserHandler(UniversalSessionUserData data) {
            // Session data for users other than this avatar's is ignored.
            if (data.UserId == UserId) {
                Handle(data);
            }
        }

        private void Handle(UniversalSessionUserData data) {
            // PaintballActivity writes the activity start id to Long and the hit count to Int; for
            // example, after a third hit in this run, Int 3 is passed to SwitchTo. Data from an
            // older run is ignored.
            if (data.Data.Long == ActivityStartId) {
                PaintingUtil.SwitchTo(data.Data.Int, _paintingData);
            }
        }
    }

}
