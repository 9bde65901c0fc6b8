/*
 * Base for MonoBehaviour services, made singletons through LatentMonoSingleton; adds nothing.
 */
using PrinoNo.CoreLib.Patterns.Singleton;
using UnityEngine;

namespace PrinoNo.AssFramework.Core.Services
{
    public abstract class BaseMonoService<T> : LatentMonoSingleton<T> where T : MonoBehaviour
    {
    }
}
