/*
 * Holds while the tracked character is in one configured room: whenever NavigationModule raises
 * OnRoomChanged it re-evaluates through the base UpdateStateImpl, comparing
 * NavigationModule.RoomId with _roomId.
 */
namespace SelviVio.Core.Modules.Navigation.Components {
    using PrinoNo.CoreLib.Components.Conditions;
    using Model.EnumAttributes;
    using PrinoNo.EnumLib.Model.Interfaces;
    using UnityEngine;

    public class RoomCondition : BaseCondition, IWithEnumAttributes {
        [RoomEnum] [SerializeField]
        private int _roomId;

        public int RoomId => _roomId;

        protected override void AddHandlersImpl() {
            NavigationModule.OnRoomChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl() {
            NavigationModule.OnRoomChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected() {
            return NavigationModule.RoomId == _roomId;
        }
    }
}
