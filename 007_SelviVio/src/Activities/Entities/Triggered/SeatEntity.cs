/*
 * A seat that, when its conditions hold, seats the local character at the sit position if that
 * character exists. It hides itself while the current user is seated and shows again when they
 * stand, driven by sit data events.
 */
using SelviVio.App.Modules.Character;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Entities.Triggered
{
    public class SeatEntity : BaseConditionsHandler
    {
        [SerializeField] private Transform _transformSitPosition;

        protected override void Awake()
        {
            base.Awake();
            UsersModel.DataEvents.AddHandler<SitData>(SitHandler);
        }

        #region BaseConditionsHandler

        protected override void HandleConditionsRespected()
        {
            CharacterModule.GetMyLocalCharacter()?.TakeSeat(_transformSitPosition);
        }

        #endregion

        #region Private

        private void SitHandler(SitData data)
        {
            if (data.UserId == UsersModel.CurrentUserId)
            {
                // The handler is subscribed in Awake rather than OnEnable, so it also runs while
                // the object is inactive and can reactivate it.
                gameObject.SetActive(!data.IsSit);
            }
        }

        #endregion
    }
}
