/*
 * Shows one user as a list entry: the user's badge name goes into the text field, and the toggle
 * shows whether the user holds the Ask player role.
 */
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Interfaces;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Modules.Presentations.Components.Items
{
    public class AskItem: MonoBehaviour, IUserIdProvider
    {
        [SerializeField] private TextMeshProUGUI _textName;
        [SerializeField] private LoadingHelperUi _loadingHelper;
        [SerializeField] private Toggle _toggle;

        public int UserId { get; private set; }

        public void Set(int userId)
        {
            UserId = userId;
            // Reset runs before Set, so badge state left by an earlier user id is cleared when the
            // item is set again.
            BadgeUtil.Reset(_textName, loadingHelpers: _loadingHelper);
            BadgeUtil.Set(userId, _textName, loadingHelpers: _loadingHelper);
            // The toggle is read from the role only at this point; it changes again only when Set
            // is called.
            _toggle.isOn = UsersModel.HasPlayerRole(userId, PlayerRoleIds.Ask);
        }
    }
}
