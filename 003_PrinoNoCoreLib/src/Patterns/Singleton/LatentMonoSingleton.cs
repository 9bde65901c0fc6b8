/*
 * Lazily resolves one instance of component T. The first Instance access searches the scene with
 * FindObjectOfType and, if nothing is found, creates a GameObject named after T with a T component
 * added. The result is cached in a static field for later calls.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Patterns.Singleton
{   
    public abstract class LatentMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        
        protected static bool HasInstance => _instance != null;
        
        protected static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var instance = FindObjectOfType<T>();
                    
                    if (instance == null)
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    
                    _instance = instance;
                }

                return _instance;
            }
        }
    }
}
