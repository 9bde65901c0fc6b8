/*
 * Shows a user's roles as comma-separated names. It walks the role indices from the enum count,
 * asks UsersModel whether UserId holds each one, and joins the names that match.
 */
using System.Collections.Generic;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;
using TMPro;
using PrinoNo.EnumLib.Model;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public class RolesUserItem : BaseUserItem
    {
        [SerializeField]
        private TMP_Text _textRoles;

        private readonly List<string> _rolesNames = new List<string>();

        public void UpdateRolesView()
        {
            int count = EnumModel.GetEnumCount<PlayerRoleEnumAttribute>();
            _rolesNames.Clear();
            // Index 0 is skipped; with a count of 4, only roles 1, 2 and 3 are checked, and a user
            // with none gets empty text.
            for (int i = 1; i < count; i++)
            {
                if (UsersModel.HasPlayerRole(UserId, i))
                {
                    _rolesNames.Add(EnumModel.GetEnumName<PlayerRoleEnumAttribute>(i));
                }
            }
            _textRoles.text = string.Join(", ", _rolesNames);
        }
    }
}
