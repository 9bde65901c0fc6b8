/*
 * Base for plain-class systems with parameterless constructors, made singletons through
 * LatentSingleton.
 */
using PrinoNo.CoreLib.Patterns.Singleton;

namespace PrinoNo.AssFramework.Core.Systems
{
    public abstract class BaseSystem<T> : LatentSingleton<T> where T : new()
    {
    }
}
