// Stand-in for Unity's LayerMask, tags and sorting layers (own code): names come from the plain
// ProjectSettings/TagManager.json beside Assets/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(ProjectSettings.Layers, layerName);
        }

        public static string LayerToName(int layer)
        {
            string[] layers = ProjectSettings.Layers;
            // A layer inside the 32 that no name fills gives null here, while Unity's LayerToName
            // gives an empty string for it.
            return layer >= 0 && layer < layers.Length ? layers[layer] : string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    internal static class ProjectSettings
    {
        private static string s_loadedFrom;
        private static string[] s_layers, s_tags, s_sorting;

        private static void Load()
        {
            string file = Path.Combine(Application.dataPath, "..", "ProjectSettings", "TagManager.json");
            // The names are read only once for each data path, so later edits to the file are not
            // seen until Application.dataPath points somewhere else.
            if (s_loadedFrom == file) return;
            s_loadedFrom = file;
            string[] layers = new string[32];
            layers[0] = "Default"; layers[1] = "TransparentFX"; layers[2] = "Ignore Raycast"; layers[4] = "Water"; layers[5] = "UI";
            List<string> tags = new List<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
            List<string> sorting = new List<string> { "Default" };
            if (File.Exists(file))
            {
                JsonObject o = JsonNode.Parse(File.ReadAllText(file)).AsObject();
                if (o.ContainsKey("layers"))
                {
                    JsonArray a = o["layers"].AsArray();
                    for (int i = 0; i < a.Count && i < 32; i++)
                    {
                        string n = a[i] == null ? null : a[i].GetValue<string>();
                        if (!string.IsNullOrEmpty(n)) layers[i] = n;
                    }
                }
                if (o.ContainsKey("tags")) tags.AddRange(o["tags"].AsArray().Select(n => n.GetValue<string>()));
                if (o.ContainsKey("sortingLayers")) sorting = o["sortingLayers"].AsArray().Select(n => n.GetValue<string>()).ToList();
            }
            s_layers = layers;
            s_tags = tags.ToArray();
            s_sorting = sorting.ToArray();
        }

        internal static string[] Layers { get { Load(); return s_layers; } }
        internal static string[] Tags { get { Load(); return s_tags; } }
        internal static string[] SortingLayers { get { Load(); return s_sorting; } }
    }
}
