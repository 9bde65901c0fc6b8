// Stand-in for Unity's ScriptableObject and TextAsset: assets that hold data; CreateInstance
// sends Awake and OnEnable as Unity does.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            instance.SendMessageIfAny("Awake");
            instance.SendMessageIfAny("OnEnable");
            return instance;
        }

        private void SendMessageIfAny(string message)
        {
            for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var method = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly,
                                         null, Type.EmptyTypes, null);
                if (method == null) continue;
                // An exception thrown by Awake or OnEnable reaches the caller wrapped in
                // TargetInvocationException, while Unity logs it and CreateInstance still returns
                // the object.
                method.Invoke(this, null);
                return;
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        private TextAsset(byte[] bytes) => _bytes = bytes;

        /// <summary>The host's part: an asset read from a file's bytes.</summary>
        public static TextAsset FromBytes(string name, byte[] bytes) => new TextAsset(bytes) { name = name };

        public string text => Encoding.UTF8.GetString(_bytes);

        public byte[] bytes => _bytes;

        public override string ToString() => text;
    }
}
