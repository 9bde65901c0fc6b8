/*
 * Toggle base that re-resolves its user id provider on every enable, using a parent provider by
 * default, so subclasses can read the user id through GetUserId.
 */
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Model.Users.Interfaces;
using SelviVio.Core.Model.Users.Utils;
using UnityEngine;
using PrinoNo.UILib.Components.Toggles;

namespace SelviVio.Core.Components.Items
{
    public abstract class BasePlayerToggleItem : BaseToggleItem
    {
        [SerializeField] private UserIdProviderMode _userIdProviderMode = UserIdProviderMode.UseProviderInParent;
        private IUserIdProvider _userIdProvider;

        protected override void OnEnable()
        {
            // Set before base.OnEnable runs, so that code reached during base enabling can already
            // call GetUserId.
            _userIdProvider = UserIdProviderUtil.InitUserIdProviderFor(gameObject, _userIdProviderMode);

            base.OnEnable();
        }

        protected int GetUserId()
        {
            return _userIdProvider.UserId;
        }
    }
}
