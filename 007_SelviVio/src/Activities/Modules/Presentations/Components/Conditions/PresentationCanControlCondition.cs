/*
 * Holds while PresentationsModule reports a controllable presentation. Besides presentation state
 * changes, it is also checked again when the current user's player role data arrives.
 */
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users;

namespace SelviVio.Activities.Modules.Presentations.Components.Conditions
{
    public class PresentationCanControlCondition: BasePresentationCondition
    {
        protected override bool IsConditionRespected()
        {
            return PresentationsModule.HasCanControlPresentation();
        }

        protected override void AddHandlersImpl()
        {
            // Calls the base first, so the presentation state subscription is added alongside the
            // role subscription.
            base.AddHandlersImpl();
            UsersModel.DataEvents.AddHandler<PlayerRoleData>(PlayerRoleHandler);
        }

        protected override void RemoveHandlersImpl()
        {
            base.RemoveHandlersImpl();
            UsersModel.DataEvents.RemoveHandler<PlayerRoleData>(PlayerRoleHandler);
        }

        /// <summary>
        /// Only role data for the current user triggers a fresh check; updates for other users are
        /// ignored.
        /// </summary>
        private void PlayerRoleHandler(PlayerRoleData data)
        {
            if (data.UserId == UsersModel.CurrentUserId)
            {
                UpdateStateImpl();
            }
        }
    }
}
