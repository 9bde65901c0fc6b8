/*
 * Shows one user row in an admin list and reports clicks. Set binds a user id and a callback. When
 * UsersModel has that user's badge, the labels are filled through BadgeUtil; otherwise the row
 * shows the raw id and a placeholder text. The button then reports the bound id.
 */
using System;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public abstract class BaseUserItem : MonoBehaviour
    {
        private const string UnknownInfo = "(User not in game, or unknown info)";
        
        [SerializeField]
        private Button _button;
        [SerializeField]
        private LoadingHelperUi _loadingHelper;
        [SerializeField]
        private TMP_Text _textInfo;
        [SerializeField]
        private TMP_Text _textName;

        private Action<int> _onClicked;
        
        public int UserId { get; private set; }
        
        /// <summary>
        /// Set can be called again on the same item. The listener added in Awake reads UserId and
        /// _onClicked at click time, so the new binding takes effect without adding another
        /// listener.
        /// </summary>
        public void Set(int userId, Action<int> onClicked)
        {
            _onClicked = onClicked;
            UserId = userId;
            
            if (UsersModel.ContainsBadge(userId))
            {
                BadgeUtil.Set(userId, _textName, _textInfo, false, _loadingHelper);
                return;
            }
            
            _textName.text = userId.ToString();
            _textInfo.text = UnknownInfo;
        }

        private void Awake() => _button.onClick.AddListener(ButtonHandler);

        private void ButtonHandler() => _onClicked?.Invoke(UserId);
    }
}
