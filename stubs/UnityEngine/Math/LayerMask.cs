// Stand-in for Unity's LayerMask: a 32-bit layer mask plus the table of layer names (Unity's built-ins preset).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        static readonly string[] layerNames = CreateDefaultNames();

        static string[] CreateDefaultNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++) names[i] = "";
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            return names;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] : "";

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

        // Not part of Unity: the host's hook for declaring the project's own layer names (Unity reads them from TagManager).
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer >= 32) throw new ArgumentOutOfRangeException(nameof(layer), "Layer must be in 0..31.");
            layerNames[layer] = name ?? "";
        }
    }
}
