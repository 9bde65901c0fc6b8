/*
 * When the handler's conditions hold, resolves a user id from the serialized provider data and
 * this game object, then asks the users model to dispatch an interaction request with that user.
 */
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.Utils;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.App.Modules.Character.Components.Other
{
    public class InteractionInitiator : BaseConditionsHandler
    {
        [UnityEngine.SerializeField]
        private UserIdProviderData _userIdProvider = new ();
        
        protected override void HandleConditionsRespected()
        {
            UsersModel.DispatchWantInteractWith(UserIdProviderUtil.Provide(_userIdProvider, gameObject));
        }
    }
}
