using UnityEngine;

namespace PrinoNo.CoreLib.Patterns.DataHolder
{
    /// <summary>
    /// Puts a serialized data record on a game object, so scene objects carry their settings.
    /// </summary>
    public abstract class DataHolder<T> : MonoBehaviour where T : new()
    {
        public T _data = new T();
    }
}
