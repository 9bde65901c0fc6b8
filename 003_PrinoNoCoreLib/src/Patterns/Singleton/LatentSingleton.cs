/*
 * Holds one T per closed generic type, built by its parameterless constructor during type
 * initialization.
 */
namespace PrinoNo.CoreLib.Patterns.Singleton
{
    public abstract class LatentSingleton<T> where T : new()
    {
        protected static T Instance { get; } = new T();
    }
}
