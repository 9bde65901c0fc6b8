/*
 * Base for plain-class services with parameterless constructors, made singletons through
 * LatentSingleton.
 */
using PrinoNo.CoreLib.Patterns.Singleton;

namespace PrinoNo.AssFramework.Core.Services
{
    public abstract class BaseService<T> : LatentSingleton<T> where T : new()
    {
    }
}
