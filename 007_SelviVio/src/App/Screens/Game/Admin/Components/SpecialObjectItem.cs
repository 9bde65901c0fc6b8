/*
 * Toggle row for one special object. Init stores the id, points the localizer at the enum name for
 * that id, sets the initial state, and forwards every later toggle change to the callback.
 */
using System;
using SelviVio.App.Modules.World.Model.EnumAttributes;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.EnumLib.Model;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public class SpecialObjectItem: MonoBehaviour
    {
        [SerializeField]
        private Toggle _toggle = default;

        [SerializeField]
        private BaseTextLocalizer _text = default;

        public int SpecialObjectId { get; private set; }

        public bool IsSelected => _toggle.isOn;

        public void Init(int specialObjectId, bool isActive, Action onChanged)
        {
            SpecialObjectId = specialObjectId;
            _text.ChangeId(EnumModel.GetEnumName<SpecialObjectServerEnumAttribute>(specialObjectId));
            // The state is set before the listener is added, so the initial value does not invoke
            // onChanged.
            _toggle.isOn = isActive;
            // Each Init call adds another listener, so calling Init twice makes every change
            // invoke the callbacks twice.
            _toggle.onValueChanged.AddListener(_ => onChanged.Invoke());
        }
    }
}
