/*
 * Teleports the local character once its attached conditions are satisfied. A serialized mode
 * picks the target: either a location id chosen from an enum list, or a zone defined inline.
 */
using SelviVio.App.Modules.Character;
using SelviVio.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Libs.GeometryLib.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.App.Systems.Gameplay.Entities
{
    [RequireComponent(typeof(ConditionsContainer))]
    public class TeleportEntity : BaseConditionsHandler, IWithEnumAttributes
    {
        private enum Mode { Location, Zone }

        [SerializeField] private Mode _mode;
        [LocationEnum]
        [SerializeField] private int _locationId = 1;
        [SerializeField] private ZoneData _zone = new ZoneData();

        protected override void HandleConditionsRespected()
        {
            // Any mode other than Location, which here means Zone, uses the zone data.
            if (_mode == Mode.Location)
                CharacterModule.TeleportMe(_locationId);
            else
                CharacterModule.TeleportMe(_zone);
        }
    }
}
