/*
 * Base for conditions about a single user. The user id comes from a provider that is resolved
 * lazily on first access, according to the serialized mode.
 */
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Model.Users.Interfaces;
using SelviVio.Core.Model.Users.Utils;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Components.Conditions
{
    public abstract class BaseUserCondition : BaseCondition
    {
        [SerializeField] private UserIdProviderMode _userIdProviderMode;

        private IUserIdProvider _userIdProvider;

        protected IUserIdProvider UserIdProvider
        {
            get
            {
                // Passed by ref so the helper can store the provider in the same field that is
                // returned here.
                UserIdProviderUtil.InitUserIdProviderIfNotYet(ref _userIdProvider, gameObject, _userIdProviderMode);
                return _userIdProvider;
            }
        }
    }
}
