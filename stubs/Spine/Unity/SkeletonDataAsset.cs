// Stand-in for spine-unity's SkeletonDataAsset: own code. The asset is read from a bundle's
// ".skel" file (plain JSON, the form is described at the top of ../SkeletonData.cs); the loader is
// registered with the engine stand-in's asset files when the stand-ins load.
using System;
using System.IO;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        internal SkeletonData m_data;

        /// <summary>The skeleton data, or null (with an error logged unless quiet) when there is none.</summary>
        internal SkeletonData GetSkeletonData(bool quiet)
        {
            if (m_data == null && !quiet) Debug.LogError("SkeletonDataAsset " + name + " has no skeleton data");
            return m_data;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterLoader()
        {
            StandIn.AssetFiles.Loaders[".skel"] = (path, assetName, requestedType, reference) =>
            {
                if (!File.Exists(path))
                {
                    Debug.LogError("Missing asset file " + path);
                    return null;
                }
                SkeletonDataAsset asset = new SkeletonDataAsset();
                asset.name = assetName;
                asset.m_data = SkeletonData.Read(File.ReadAllText(path), assetName);
                return asset;
            };
        }
    }
}
