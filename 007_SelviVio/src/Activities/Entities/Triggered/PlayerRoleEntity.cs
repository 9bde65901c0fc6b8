/*
 * When its conditions hold, lets the local player take on a requested player role. Restrictions
 * are checked in list order, and the first one whose role the player already has shows its message
 * and stops the request. Otherwise a confirm popup is shown. On confirmation, the requested role
 * is added to the player's role mask, the updated role is sent to nearby rooms and a message is
 * shown.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Entities.Triggered
{
    public class PlayerRoleEntity : BaseConditionsHandler, IWithEnumAttributes
    {
        [PlayerRoleEnum]
        [SerializeField] private int _requestedPlayerRoleId;
        [SerializeField] private List<Restriction> _restrictions;
        [SerializeField] private string _confirmLocalizationId;
        [SerializeField] private string _requestedLocalizationId;

        [Serializable]
        private class Restriction
        {
            [PlayerRoleEnum]
            [SerializeField] public int _restrictedPlayerRoleId;
            [SerializeField] public string _restrictedLocalizationId;
        }

        #region BaseConditionsHandler

        protected override void HandleConditionsRespected()
        {
            // An empty restriction list finds nothing, so the confirm popup follows.
            Restriction restriction = _restrictions.Find(r => UsersModel.HasCurrentPlayerRole(r._restrictedPlayerRoleId));

            if (restriction != null)
            {
                Message.Show(restriction._restrictedLocalizationId, "cmn.Ok");
            }
            else
            {
                Confirm.Show(_confirmLocalizationId, SendPlayerRole);
            }
        }

        #endregion

        #region Private

        private void SendPlayerRole()
        {
            long newPlayerRoleMask = BitMaskUtil.Add(UsersModel.CurrentPlayerRoleMask, _requestedPlayerRoleId);
            // The local mask is updated before sending, so the local role data reflects the new
            // role at once.
            UsersModel.CurrentPlayerRole.Mask = newPlayerRoleMask;
            CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRole, VolatileLevel.NearbyRooms, 0);
            Message.Show(_requestedLocalizationId, "cmn.Cool");
        }

        #endregion
    }
}
