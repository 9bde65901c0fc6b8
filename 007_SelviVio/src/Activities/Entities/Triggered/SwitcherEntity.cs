/*
 * Each time its conditions hold, deactivates the first active object in the list and activates the
 * next one, or the previous one when reversed, wrapping at both ends. With no active object,
 * nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Entities.Triggered
{
    public class SwitcherEntity : BaseConditionsHandler
    {
        [SerializeField] private List<GameObject> _gameObjects;
        [SerializeField] private bool _useReverse;

        #region BaseConditionsHandler

        protected override void HandleConditionsRespected()
        {
            int idx = _gameObjects.FindIndex(g => g.activeSelf);

            if (idx >= 0)
            {
                int count = _gameObjects.Count;
                // Example with three objects: from index 0 the previous object is 2, and from
                // index 2 the next is 0. With a single object both are 0, so it is switched off
                // and straight back on.
                int idxPrev = idx > 0 ? idx - 1 : count - 1;
                int idxNext = idx < count - 1 ? idx + 1 : 0;

                _gameObjects[idx].SetActive(false);
                _gameObjects[_useReverse ? idxPrev : idxNext].SetActive(true);
            }
        }

        #endregion
    }
}
