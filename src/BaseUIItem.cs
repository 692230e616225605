/*
 * Base component for UI items that records an atlas and sprite name, then synchronously loads the
 * matching sprite into Img.
 */
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using DebugSystem = VelroVia.LogDebug;

/// <summary>
/// UI美术资源base类
/// </summary>
public class BaseUIItem : MonoBehaviour
{
    protected Image Img;

    /// <summary>
    /// 图集名称
    /// </summary>
    public string AtlasName { get; protected set; }
    /// <summary>
    /// Sprite名称
    /// </summary>
    public string SpriteName { get; protected set; }

    protected virtual void LoadSprite(string atlasName, string spriteName)
    {
        // Subclasses must assign Img first; otherwise only an error is logged and the names stay
        // unchanged.
        if (Img == null)
        {
            DebugSystem.LogError("UI道具Image控件为空！");
            return;
        }

        this.AtlasName = atlasName;
        this.SpriteName = spriteName;

        // Atlas "Items" and sprite "Sword" give the key "Items@Sword".
        Img.sprite = LoadMgr.Instance.LoadUISpriteSync(AtlasName + "@" + SpriteName);
    }
}
