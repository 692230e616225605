/*
 * Holds a sprite array that the write-only SetSP replaces, and returns the first sprite whose name
 * matches by linear search, or null. ExecuteInEditMode lets it also run in the editor.
 */
using UnityEngine;

namespace VelroVia
{
    [ExecuteInEditMode]
    public class SpriteData : MonoBehaviour
    {

        public Sprite[] sprites;

        public Sprite GetSprite(string spName)
        {
            foreach (Sprite item in sprites)
            {
                if (spName == item.name)
                {
                    return item;
                }
            }
            return null;
        }

        public Sprite[] SetSP
        {
            set
            {
                sprites = value;
            }
        }
    }
}
