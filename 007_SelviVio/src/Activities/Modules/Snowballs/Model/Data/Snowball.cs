using System;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Snowballs.Model.Data
{
    /// <summary>
    /// The local thrower's ball: shown where it is held or flies, and replaced by its hit effect
    /// where it hits.
    /// </summary>
    [Serializable]
    public class Snowball : BaseSnowball
    {
        public Vector3 Position => _transform.position;

        //__________________________________________________________________________________________
        public void ShowAt(Vector3 position)
        {
            _transform.position = position;
            GameObjectUtil.ChangeStateIfNeed(_gameObject, true);
        }

        public void ShowHitAt(Vector3 position)
        {
            _transform.position = position;
            GameObjectUtil.ChangeStateIfNeed(_gameObject, false);
            GameObjectUtil.ChangeStateIfNeed(_gameObjectHitEffect, true);
        }
    }
}
