// Stand-in for the Spine runtime's Skeleton and Bone: own code, the members src/ calls. A skeleton
// holds its bones (placed by their offsets in the data, see SkeletonData.cs), its skin and color;
// nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Bone
    {
        internal readonly BoneData m_data;
        public float worldX;
        public float worldY;

        internal Bone(BoneData data, Bone parent)
        {
            m_data = data;
            worldX = data.m_x + (parent == null ? 0f : parent.worldX);
            worldY = data.m_y + (parent == null ? 0f : parent.worldY);
        }

        public float WorldX { get { return worldX; } }
        public float WorldY { get { return worldY; } }

        public override string ToString() { return m_data.m_name; }
    }

    public class Skeleton
    {
        private readonly SkeletonData m_data;
        private readonly List<Bone> m_bones = new List<Bone>();
        private string m_skin;

        internal float R = 1f, G = 1f, B = 1f, A = 1f;

        internal Skeleton(SkeletonData data)
        {
            m_data = data;
            Dictionary<BoneData, Bone> made = new Dictionary<BoneData, Bone>();
            foreach (BoneData bd in data.m_bones)
            {
                Bone b = new Bone(bd, bd.m_parent == null ? null : made[bd.m_parent]);
                made[bd] = b;
                m_bones.Add(b);
            }
        }

        public SkeletonData Data { get { return m_data; } }

        /// <summary>The current skin's name (null until a skin is set).</summary>
        internal string SkinName { get { return m_skin; } }

        public Bone FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException("boneName");
            foreach (Bone b in m_bones) if (b.m_data.m_name == boneName) return b;
            return null;
        }

        /// <summary>Sets the skin by name; a name the data lacks is an error, as in the runtime.</summary>
        public void SetSkin(string skinName)
        {
            if (skinName == null) { m_skin = null; return; }
            if (!m_data.HasSkin(skinName)) throw new ArgumentException("Skin not found: " + skinName, "skinName");
            m_skin = skinName;
        }

        public void SetColor(Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }
    }
}
