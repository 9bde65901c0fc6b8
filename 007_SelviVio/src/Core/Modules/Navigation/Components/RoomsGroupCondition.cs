/*
 * Holds while the current room belongs to a serialized RoomsGroup, either as a listed id or inside
 * one of its inclusive ranges. It re-evaluates on each NavigationModule.OnRoomChanged.
 */
namespace SelviVio.Core.Modules.Navigation.Components {
    using PrinoNo.CoreLib.Components.Conditions;
    using Model.Data;
    using Model.Utils;
    using UnityEngine;
    using PrinoNo.EnumLib.Model.Interfaces;

    public class RoomsGroupCondition : BaseCondition, IWithEnumAttributes {
        [SerializeField]
        private RoomsGroup _roomsGroup = new();

        protected override void AddHandlersImpl() {
            NavigationModule.OnRoomChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl() {
            NavigationModule.OnRoomChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected() {
            return RoomsGroupUtil.Contains(_roomsGroup, NavigationModule.RoomId);
        }
    }
}
