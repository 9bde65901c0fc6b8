// Stand-in for Unity's LayerMask: a 32-bit layer mask plus the table of layer names: the
// project's, which the player reads from its settings (here `data/layers` beside the program, one
// name a line, line N for layer N), else Unity's built-ins.
using System;
using System.IO;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        static readonly string[] layerNames = CreateDefaultNames();

        static string[] CreateDefaultNames()
        {
            string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
            string file = Path.Combine(AppContext.BaseDirectory, "data", "layers");
            if (File.Exists(file)) names = File.ReadAllLines(file);
            Array.Resize(ref names, 32);
            for (int i = 0; i < names.Length; i++) names[i] ??= "";
            return names;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++) if (layerNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
