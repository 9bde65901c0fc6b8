/*
 * Lets an admin inspect and change a player's roles. Role names from PlayerRoleEnumAttribute fill
 * both the search dropdown and a set of toggles built once in Awake, where toggle i stands for
 * role index i. Clicking a listed user opens the selected-player panel. Its toggles mirror
 * UsersModel.HasPlayerRole, and their combined mask is shown as text, can be copied, and is sent
 * to that user as a hidden private chat command. Button and PlayerRoleData handlers are registered
 * only between OnEnable and OnDisable. Incoming role data refreshes both the matching row and the
 * open panel.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication.Model.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Model;
using Object = UnityEngine.Object;

namespace SelviVio.App.Screens.Game.Admin.Subviews
{
    public class PlayerRolesSubview : BaseUsersSubview<RolesUserItem>
    {
        [Serializable]
        class SelectedPlayerUi
        {
            [SerializeField]
            public Button _buttonApply;
            [SerializeField]
            public Button _buttonCopy;
            [SerializeField]
            public Button _buttonHide;
            [SerializeField]
            public GameObject _container;
            [SerializeField]
            public LoadingHelperUi _loadingHelper;
            [SerializeField]
            public TMP_Text _textInfo;
            [SerializeField]
            public TMP_Text _textMask;
            [SerializeField]
            public TMP_Text _textName;
            [SerializeField]
            public Toggle _togglePrefab;
        }
        
        [SerializeField]
        private Button _buttonFindByRole;
        [SerializeField]
        private TMP_Dropdown _dropdownRoles;
        [SerializeField]
        private SelectedPlayerUi _selectedPlayerUi;
        
        /// <summary>
        /// Id of the user opened in the panel. It keeps its last value after the panel is hidden,
        /// so PlayerRoleHandler also checks that the container is active.
        /// </summary>
        private int SelectedUserId { get; set; }

        /// <summary>
        /// Role toggles in enum-name order. A toggle's position in this list is the role index used
        /// for the mask and for the UsersModel queries.
        /// </summary>
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public override void Show()
        {
            base.Show();
            // Each Show starts with the selected-player panel closed.
            HideSelectedPlayer();
        }
        
        protected override void Awake()
        {
            base.Awake();
            InitRolesRelated();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Listeners are added here and removed in OnDisable as a pair, so disabling and
            // re-enabling the view does not register them twice.
            AddHandlers();
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }
        
        protected override void AddItem(int userId)
        {
            base.AddItem(userId);
            // Each new row draws its roles as soon as it is added.
            LastItem.UpdateRolesView();
        }

        protected override void HandleItemClicked(int userId)
        {
            SelectedUserId = userId;
            _selectedPlayerUi._container.SetActive(true);
            BadgeUtil.Set(userId, _selectedPlayerUi._textName, _selectedPlayerUi._textInfo, false, _selectedPlayerUi._loadingHelper);
            UpdateSelectedToggles();
        }
        
        private void InitRolesRelated()
        {
            var names = EnumModel.GetEnumNames<PlayerRoleEnumAttribute>();
            _dropdownRoles.AddOptions(names);
            InitSelectedToggles(names);
        }

        /// <summary>
        /// Clones the prefab under its own parent once per name. The prefab itself is never added
        /// to _toggles. These listeners are attached only once, here, not in OnEnable.
        /// </summary>
        private void InitSelectedToggles(IEnumerable<string> names)
        {
            Toggle prefab = _selectedPlayerUi._togglePrefab;
            Transform parent = prefab.transform.parent;

            foreach (string name in names)
            {
                Toggle toggle = Object.Instantiate(prefab, parent, false);
                toggle.GetComponentInChildren<TMP_Text>().text = name;
                toggle.onValueChanged.AddListener(SelectedToggleHandler);
                toggle.gameObject.SetActive(true);
                _toggles.Add(toggle);
            }
        }

        /// <summary>
        /// Any toggle change recomputes the whole mask and shows it as a decimal number. This
        /// includes changes made through isOn by UpdateSelectedToggles.
        /// </summary>
        private void SelectedToggleHandler(bool isOn) => _selectedPlayerUi._textMask.text = CalculateTogglesMask().ToString();
        
        private long CalculateTogglesMask()
        {
            // Starts at 0, so the mask text is 0 when no toggle is on. Each toggle that is on has
            // its index folded in with BitMaskUtil.Add.
            long mask = 0;

            for (int i = 0; i < _toggles.Count; i++)
            {
                if (_toggles[i].isOn)
                {
                    mask = BitMaskUtil.Add(mask, i);
                }
            }
            
            return mask;
        }

        private void AddHandlers()
        {
            _buttonFindByRole.onClick.AddListener(FindByRoleHandler);
            _selectedPlayerUi._buttonApply.onClick.AddListener(SelectedApplyHandler);
            _selectedPlayerUi._buttonCopy.onClick.AddListener(SelectedCopyHandler);
            _selectedPlayerUi._buttonHide.onClick.AddListener(HideSelectedPlayer);
            UsersModel.DataEvents.AddHandler<PlayerRoleData>(PlayerRoleHandler);
        }

        private void RemoveHandlers()
        {
            _buttonFindByRole.onClick.RemoveListener(FindByRoleHandler);
            _selectedPlayerUi._buttonApply.onClick.RemoveListener(SelectedApplyHandler);
            _selectedPlayerUi._buttonCopy.onClick.RemoveListener(SelectedCopyHandler);
            _selectedPlayerUi._buttonHide.onClick.RemoveListener(HideSelectedPlayer);
            UsersModel.DataEvents.RemoveHandler<PlayerRoleData>(PlayerRoleHandler);
        }
        
        private void FindByRoleHandler()
        {
            DeactivateItems();
            _searchPerformer.ResetSearch();
            // The dropdown's selected index is passed as the role to search for. The options were
            // added in the same name order as the toggles.
            _searchPerformer.RequestByChat(_dropdownRoles.value);
        }

        private void SelectedApplyHandler()
        {
            var data = new PlayerRoleCommandData
            {
                UserId = SelectedUserId,
                PlayerRolesMask = CalculateTogglesMask(),
            };

            // This only sends the command. The rows and the panel change when a PlayerRoleData
            // event reaches PlayerRoleHandler.
            ChatService.SendHiddenPrivate(SelectedUserId, data);
        }

        private void SelectedCopyHandler()
        {
            GUIUtility.systemCopyBuffer = _selectedPlayerUi._textMask.text;
        }
        
        private void PlayerRoleHandler(PlayerRoleData data)
        {
            // Because of the null-conditional call, role data for a user with no row in Items
            // updates nothing here.
            Items.Find(i => i.UserId == data.UserId)?.UpdateRolesView();
            
            if (data.UserId == SelectedUserId && _selectedPlayerUi._container.activeSelf)
            {
                UpdateSelectedToggles();
            }
        }
        
        private void HideSelectedPlayer() => _selectedPlayerUi._container.SetActive(false);

        private void UpdateSelectedToggles()
        {
            for (int i = 0; i < _toggles.Count; i++)
            {
                _toggles[i].isOn = UsersModel.HasPlayerRole(SelectedUserId, i);
                // Index 0 is never editable. Indices 1 to 8 are editable only when the current
                // user holds that same role, and indices 9 and above always are. For example, i =
                // 5 is enabled only if HasCurrentPlayerRole(5) is true.
                _toggles[i].interactable = i > 0 && (i > 8 || UsersModel.HasCurrentPlayerRole(i));
            }
        }
    }
}
