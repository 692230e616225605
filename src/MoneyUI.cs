/*
 * Shows the money count, easing toward new values. MoneyMgr pushes them through UpdateTo once this
 * text has registered in Start; it unregisters on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 金币文本
/// </summary>
[RequireComponent(typeof(Text))]
public class MoneyUI : MonoBehaviour
{
    private Text text;
    private int target;//目标数值
    private float current;//当前的数值
    private bool isUpdate = false;

    IEnumerator Start()
    {
        text = GetComponent<Text>();
        // Waits until the end of the first frame before reading MoneyMgr and registering.
        yield return new WaitForEndOfFrame();//等待一帧
        current = target = MoneyMgr.Instance.Current;
        text.text = MoneyMgr.Instance.Current.ToString();
        MoneyMgr.Instance.RegisterText(this);
    }

    public void UpdateTo(int tar)
    {
        target = tar;
        isUpdate = true;
    }

    public void AddMoneyBtn()
    {
    }

    private void Update()
    {
        if (isUpdate)
        {
            // Moves 3 × deltaTime of the remaining gap per frame: from 0 toward 100 at deltaTime
            // 0.02 it steps to 6. Within 3 of the target it snaps and stops.
            current = Mathf.Lerp(current, target, Time.deltaTime * 3);
            text.text = Mathf.RoundToInt(current).ToString();
            if (Mathf.Abs(current - target) <= 3)
            {
                current = target;
                isUpdate = false;
                text.text = target.ToString();
            }
        }
    }

    private void OnEnable()
    {
        // text is still null on the first enable before Start runs, so this only resets the start
        // value on later re-enables.
        if (text != null)
        {
            current = MoneyMgr.Instance.Current;
        }
    }

    private void OnDestroy()
    {
        MoneyMgr.Instance.UnRegisterText(this);
    }
}
