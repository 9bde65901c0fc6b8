/*
 * Base for MonoBehaviour systems, made singletons through LatentMonoSingleton; adds nothing.
 */
using PrinoNo.CoreLib.Patterns.Singleton;
using UnityEngine;

namespace PrinoNo.AssFramework.Core.Systems
{
    public abstract class BaseMonoSystem<T> : LatentMonoSingleton<T> where T : MonoBehaviour
    {
    }
}
