/*
 * Show/hide helpers that call SetActive only when an object's own flag differs, and destroy
 * helpers that skip null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class GameObjectUtil
    {
        /// <summary>
        /// SetActive only on a change, so OnEnable/OnDisable don't run again for the same state.
        /// </summary>
        public static void ChangeStateIfNeed(this GameObject gameObject, bool state)
        {
            if (gameObject.activeSelf != state)
                gameObject.SetActive(state);
        }

        public static void SetState(this IEnumerable<GameObject> gameObjects, bool state)
        {
            foreach (var gameObject in gameObjects)
                ChangeStateIfNeed(gameObject, state);
        }

        /// <summary>
        /// The object's own flag, which stays true under an inactive parent.
        /// </summary>
        public static bool IsActiveSelf(GameObject gameObject)
        {
            return gameObject.activeSelf;
        }

        public static void Destroy(GameObject gameObject)
        {
            // Unity's null check also skips an object that was already destroyed.
            if (gameObject != null)
                Object.Destroy(gameObject);
        }

        /// <summary>
        /// The caller's field is cleared at once, while Unity removes the object only at the end of
        /// the frame.
        /// </summary>
        public static void DestroyAndSetNull(ref GameObject gameObject)
        {
            Destroy(gameObject);
            gameObject = null;
        }
    }
}
