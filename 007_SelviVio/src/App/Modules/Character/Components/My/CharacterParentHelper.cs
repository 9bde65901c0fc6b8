/*
 * Parents the local character to a serialized transform while the handler's conditions hold, and
 * clears the parent once they stop holding.
 */
using SelviVio.App.Modules.Character;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.App.Modules.Character.Components.My
{
    public class CharacterParentHelper : BaseConditionsHandler
    {
        [SerializeField]
        private UnityEngine.Transform _parent;
        
        private bool _wasParented;
        
        protected override void HandleState()
        {
            if (_conditions.AreRespected)
            {
                CharacterModule.ChangeMyCharacterParent(_parent);
                _wasParented = true;
            }
            else if (_wasParented)
            {
                CharacterModule.ChangeMyCharacterParent(null);
                _wasParented = false;
            }
        }
    }
}
