/*
 * Registers its serialized game objects with DebugModule while the component is enabled and
 * unregisters them on disable, so DebugModule can toggle them together.
 */
using System.Collections.Generic;
using UnityEngine;


namespace PrinoNo.AssFramework.App.Modules.Debug.Components
{
    public class DebugView : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _gameObjectsViews = new();


        private void OnEnable()
        {
            DebugModule.RegisterDebugViews(_gameObjectsViews);
        }

        private void OnDisable()
        {
            DebugModule.UnregisterDebugViews(_gameObjectsViews);
        }
    }
}
