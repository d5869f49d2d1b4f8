// Stand-in for the Unity engine (headless): LayerMask and the project's layer names. Unity's built-in layers
// are known; a layer name the project defines in its (absent) settings gets the next free user layer (8..31).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly List<string> Layers = new List<string>(Names);

        public int value;

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (Layers)
            {
                int i = Layers.IndexOf(layerName);
                if (i >= 0) return i;
                while (Layers.Count < 8) Layers.Add(null);
                if (Layers.Count >= 32) return -1;
                Layers.Add(layerName);
                return Layers.Count - 1;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (Layers) return layer >= 0 && layer < Layers.Count ? Layers[layer] ?? "" : "";
        }

        public static implicit operator int(LayerMask m) => m.value;
    }
}
