/*
 * Base for plain-class modules with parameterless constructors, made singletons through
 * LatentSingleton.
 */
using PrinoNo.CoreLib.Patterns.Singleton;

namespace PrinoNo.AssFramework.Core.Modules
{
    public abstract class BaseModule<T> : LatentSingleton<T> where T : new()
    {
    }
}
