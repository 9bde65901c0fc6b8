/*
 * Base for ScriptableObject assets that must provide a HandleLoaded callback.
 */
using UnityEngine;

namespace PrinoNo.AddressablesLib.Model.Data
{
    public abstract class BaseContentObject : ScriptableObject
    {
        public abstract void HandleLoaded();
    }
}
