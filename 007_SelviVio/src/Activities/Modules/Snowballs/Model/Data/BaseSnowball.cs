/*
 * Serializable base for snowball data, holding inspector-assigned references to a transform, the
 * snowball object and its hit-effect object. Hide deactivates both objects through
 * ChangeStateIfNeed.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Snowballs.Model.Data
{
    [Serializable]
    public abstract class BaseSnowball
    {
        [SerializeField] protected Transform _transform;
        [SerializeField] protected GameObject _gameObject;
        [SerializeField] protected GameObject _gameObjectHitEffect;

        //__________________________________________________________________________________________
        public void Hide()
        {
            GameObjectUtil.ChangeStateIfNeed(_gameObject, false);
            GameObjectUtil.ChangeStateIfNeed(_gameObjectHitEffect, false);
        }
    }
}
