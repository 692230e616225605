/*
 * Displays tutorial pages, where each child of "GuideItems" is a GuideItem page and ShowPart jumps
 * to the first page tagged with a step. EnterPass runs each page change as a coroutine: it exits
 * the old page, resets the overlay, waits any enter delay, shows the new page and types its
 * dialog, and only then allows clicks. PassEvent receives clicks, forwards them to the highlighted
 * control underneath, and advances with MoveNext. The skip button and ClosePart end the sequence.
 */
using DG.Tweening;
using VelroVia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public enum GuidePass
{
    Start, SeeEnemy, BeInjured, AwareRole, CompoundSuccess, Over
}

public class GuidePanel : BaseView
{
    public Image Bg;
    public GuideBg BgEvent;
    public Button SkipBtn;
    public Color BgColor;
    public LinkImageText DialogText;
    public Image DialogBg;
    public GameObject CtrlTipObj;
    public GuideAnim PointAnim;

    private GuideItem[] Items;
    /// <summary>
    /// Maps each step to the index of the first child carrying it. Later pages with the same step
    /// are reached only by MoveNext stepping forward.
    /// </summary>
    private Dictionary<GuidePass, int> IdFromPart = new Dictionary<GuidePass, int>();

    private GuideItem CurrentPage;
    /// <summary>
    /// Placeholder used by SetUi when there is no page, so the overlay falls back to a GuideItem's
    /// default settings.
    /// </summary>
    private GuideItem EmptyPage;

    /// <summary>
    /// Cleared at the start of every transition. PassEvent and MoveNext ignore input until
    /// EnterPass reaches its end.
    /// </summary>
    private bool _canClick;
    private int _page;

    private Canvas _canvas;
    public float Speed = 1f;
    /// <summary>
    /// Set by ClosePart, so the next EnterPass tears down instead of showing a page and clears the
    /// flag. ShowPart will not start while it is set.
    /// </summary>
    private bool _waitForClose;

    public GuidePanelController MyController { get; private set; }

    protected override BaseViewController CreateController()
    {
        MyController = new GuidePanelController();
        return MyController;
    }

    protected override void Awake()
    {
        base.Awake();

        // Finds the canvas whose GameObject is named after this view's layer; PointAnim uses it to
        // place the pointer.
        _canvas = GameObject.Find(layer.ToString()).GetComponent<Canvas>();

        IdFromPart.Clear();
        Transform parent = transform.FindChild("GuideItems");
        Items = new GuideItem[parent.childCount];
        for (int i = 0; i < Items.Length; i++)
        {
            Items[i] = parent.GetChild(i).GetComponent<GuideItem>();

            if (!IdFromPart.ContainsKey(Items[i].Parts))
            {
                IdFromPart.Add(Items[i].Parts, i);
            }
        }

        EmptyPage = new GameObject("EmptyPage").AddComponent<GuideItem>();
        EmptyPage.transform.SetParent(parent, false);

        Tools.AddAnimListener(SkipBtn, OnClickSkipBtn, ButtonClickAnim.ButtonIdleAnimType.Normal1, ButtonClickAnim.ButtonClickAnimType.Normal, 0f);
    }

    public void ShowPart(GuidePass pass)
    {
        if (!_waitForClose && IdFromPart.ContainsKey(pass))
        {
            Bg.gameObject.SetActive(true);
            _page = IdFromPart[pass];
            StartCoroutine(EnterPass(Items[_page]));
        }
    }

    public void OnClickSkipBtn()
    {
        // Dispatching PartOver lets GuideMgr advance the saved step. Running transitions and
        // typing are stopped before the panel is closed.
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.PartOver);
        StopAllCoroutines();
        StartCoroutine(EnterPass(null));
    }

    /// 结束教程
    public void ClosePart()
    {
        _waitForClose = true;
    }

    public IEnumerator EnterPass(GuideItem newPass)
    {
        _canClick = false;

        /// 退出动作
        if (CurrentPage != null)
        {
            CurrentPage.Exit();
            CurrentPage.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            /// 退出后刷新ui
            yield return SetUi(null);
        }

        /// 如果退出
        if (_waitForClose || newPass == null)
        {
            CurrentPage = null;
            Bg.gameObject.SetActive(false);
            _waitForClose = false;
            yield break;
        }

        /// 进入动作
        CurrentPage = newPass;

        // Delays below 0.01 s count as none. Realtime waits are unaffected by Time.timeScale.
        if (CurrentPage.EnterDelay > 0.01f)
        {
            yield return new WaitForSecondsRealtime(CurrentPage.EnterDelay);
        }

        CurrentPage.gameObject.SetActive(true);
        CurrentPage.Enter();

        /// 进入后刷新ui
        yield return SetUi(CurrentPage);

        /// 刷新ui后再判断能否点击
        if (CurrentPage.ClickDelay > 0.01f)
        {
            yield return new WaitForSecondsRealtime(CurrentPage.ClickDelay);
        }

        _canClick = true;
    }

    private IEnumerator SetUi(GuideItem newPass)
    {
        if (newPass == null)
        {
            newPass = EmptyPage;
        }
        // The skip button, background and control tip follow the page's flags. The background uses
        // BgColor or turns fully transparent.
        SkipBtn.gameObject.SetActive(newPass.SkipBtn);
        Bg.color = newPass.Bg ? BgColor : Color.clear;
        CtrlTipObj.SetActive(newPass.ShowCtrlTip);

        PointAnim.gameObject.SetActive(newPass.GuidePoint != null);
        if (newPass.GuidePoint != null)
        {
            PointAnim.Show(_canvas, newPass.GuidePoint.rectTransform);
        }

        // A page without dialog text hides the dialog box. Otherwise SetUi does not finish until
        // the whole text is typed out.
        if (newPass.Dialog == string.Empty)
        {
            DialogBg.gameObject.SetActive(false);
        }
        else
        {
            DialogBg.gameObject.SetActive(true);
            yield return ShowString(DialogText, newPass.Dialog);
        }
    }

    private string
        _testImgStr = "<quad name={0} size={1} width=1 />";

    private IEnumerator ShowString(Text text, string tar)
    {
        StringBuilder sb = new StringBuilder();
        // Each revealed character waits 1 / Speed seconds of real time; for example, Speed 4 gives
        // 0.25 s.
        float charDelay = 1f / Speed;

        char tagStart = '<';
        char tagEnd = '>';
        bool inTag = false;

        while (sb.Length < tar.Length)
        {
            // Characters inside a rich-text tag are appended without updating the text or waiting,
            // so partial markup never shows. The closing '>' then goes through the normal branch
            // and reveals the whole tag with one delay. Example: "<b>Hi</b>" updates the text at
            // '>', 'H', 'i' and the last '>'.
            if (inTag)
            {
                if (tar[sb.Length] == tagEnd)
                {
                    inTag = false;
                }
                else
                {
                    sb.Append(tar[sb.Length]);
                    continue;
                }
            }

            if (tar[sb.Length] == tagStart)
            {
                inTag = true;
                sb.Append(tar[sb.Length]);
            }
            else
            {
                sb.Append(tar[sb.Length]);
                text.text = sb.ToString();
                yield return new WaitForSecondsRealtime(charDelay);
            }
        }
    }

    /// 事件穿透功能
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function, string executeName)
        where T : IEventSystemHandler
    {
        if (!_canClick)
        {
            return;
        }

        // With a highlighted target, a click inside its rectangle is passed on, and one outside it
        // is swallowed without advancing. With no target, any click can advance.
        if (CurrentPage.GuidePoint != null)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(CurrentPage.GuidePoint.rectTransform, data.position, CameraFollow.UICamera))
            {
                // Sends the event to the first raycast hit other than the object under the
                // pointer. It uses the handler interface if that object has one, and otherwise a
                // message named executeName.
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(data, results);
                GameObject current = data.pointerCurrentRaycast.gameObject;
                for (int i = 0; i < results.Count; i++)
                {
                    if (current != results[i].gameObject)
                    {
                        if (ExecuteEvents.CanHandleEvent<T>(results[i].gameObject))
                        {
                            ExecuteEvents.Execute(results[i].gameObject, data, function);
                        }
                        else
                        {
                            results[i].gameObject.SendMessage(executeName, data, SendMessageOptions.DontRequireReceiver);
                        }

                        break;
                    }
                }
            }
            else
            {
                return;
            }
        }

        // Only clicks advance the tutorial; other forwarded events just pass through.
        if (executeName == "OnPointerClick")
        {
            MoveNext();
        }
    }

    public void MoveNext()
    {
        if (!_canClick)
        {
            return;
        }

        // Pages are walked in child order, whatever their step, and the panel closes after the
        // last child. Example: with 5 children, page 4 closes instead of moving on.
        if (_page >= Items.Length - 1)
        {
            StartCoroutine(EnterPass(null));
        }
        else
        {
            _page = Mathf.Clamp(_page + 1, 0, Items.Length - 1);
            StartCoroutine(EnterPass(Items[_page]));
        }
    }
}
