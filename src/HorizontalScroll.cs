/*
 * A scroll view whose content uses a horizontal layout group. Enter parents items into that group,
 * and MathGroupWith resizes the content to fit its active children. Register adds this object as a
 * listener on another MyScroll. That scroll then forwards pointer events to this one when a press
 * lands inside this content's rect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 水平滚动控件
/// </summary>
public class HorizontalScroll : MyScroll, IScrollEvent
{
    /// <summary>
    /// 滚动区域的尺寸
    /// </summary>
    protected RectTransform _groupRectTransform;

    /// <summary>
    /// 水平组
    /// </summary>
    private HorizontalLayoutGroup _group;

    protected HorizontalLayoutGroup group
    {
        get
        {
            if (_group == null)
            {
                // Looked up once and cached; it stays null if content has no
                // HorizontalLayoutGroup, and the next access tries again.
                _group = content.GetComponent<HorizontalLayoutGroup>();
            }
            return _group;
        }
    }


    /// <summary>
    /// 添加物体
    /// </summary>
    /// <param name="gos"></param>
    public virtual void Enter(GameObject[] gos)
    {
        for (int i = 0; i < gos.Length; i++)
        {
            // worldPositionStays false keeps the items' local layout values instead of preserving
            // their world position.
            gos[i].transform.SetParent(group.transform, false);
        }
    }

    /// <summary>
    /// 调整滚动区域
    /// </summary>
    public virtual void MathGroupWith()
    {
        int count = 0;
        int childCount = content.childCount;
        for (int i = 0; i < childCount; i++)
        {
            if (content.transform.GetChild(i).gameObject.activeSelf)
            {
                count += 1;
            }
        }
        // Width comes from the first child whether or not it is active, so this math only holds
        // when all items share one width.
        float width = 0;
        if (childCount > 0)
        {
            width = content.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
        }
        // Example: padding 10 and 10, item width 100, 3 active items, spacing 5 gives 10 + 300 +
        // 10 + 10 = 330; with no active items the result is padding minus one spacing.
        content.sizeDelta = new Vector2(group.padding.left + width * count + group.spacing * (count - 1) + group.padding.right, content.sizeDelta.y);
    }

    public RectTransform GetRoleImgRectTransform()
    {
        if (_groupRectTransform == null)
        {
            _groupRectTransform = content.GetComponent<RectTransform>();
        }
        return _groupRectTransform;
    }

    public void Register(MyScroll scroll)
    {
        // After this call the other scroll's OnPointerDown tests presses against this content
        // rect.
        scroll.ScrollEvents.Add(this);
    }
}
