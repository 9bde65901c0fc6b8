/*
 * Base for MonoBehaviour modules, made singletons through LatentMonoSingleton; adds nothing.
 */
using PrinoNo.CoreLib.Patterns.Singleton;
using UnityEngine;

namespace PrinoNo.AssFramework.Core.Modules
{
    public abstract class BaseMonoModule<T> : LatentMonoSingleton<T> where T : MonoBehaviour
    {
    }
}
