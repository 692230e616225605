using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 面板栈管理
/// The panel on top of the stack takes input; pushing pauses the one below, popping resumes it.
/// Panel paths come from the UIPanelType list in Resources, and each panel is loaded once and
/// kept under the Canvas.
/// </summary>
public class UIManager {
    private static UIManager _instance;

    public static UIManager Instance {
        get {
            if (_instance == null) {
                _instance = new UIManager();
            }
            return _instance;
        }
    }

    private Transform canvasTransform;

    /// <summary>
    /// 场景中名为Canvas的物体，面板都挂在它下面
    /// </summary>
    public Transform CanvasTransform {
        get {
            if (canvasTransform == null) {
                GameObject canvas = GameObject.Find("Canvas");
                if (canvas == null) {
                    // A scene without its Canvas gets an empty one, so panels still have a parent.
                    canvas = new GameObject("Canvas");
                    canvas.AddComponent<Canvas>();
                }
                canvasTransform = canvas.transform;
            }
            return canvasTransform;
        }
    }

    /// <summary>
    /// 面板类型 -> Resources下的预制体路径
    /// </summary>
    private Dictionary<UIPanelType, string> panelPathDict;

    /// <summary>
    /// 已经实例化的面板
    /// </summary>
    private Dictionary<UIPanelType, BasePanel> panelDict = new Dictionary<UIPanelType, BasePanel>();

    private Stack<BasePanel> panelStack = new Stack<BasePanel>();

    private UIManager() {
        ParseUIPanelTypeJson();
    }

    /// <summary>
    /// 把面板入栈并显示
    /// </summary>
    public void PushPanel(UIPanelType panelType) {
        BasePanel panel = GetPanel(panelType);
        if (panel == null) {
            return;
        }
        if (panelStack.Count > 0) {
            panelStack.Peek().OnPause();
        }
        panel.OnEnter();
        panelStack.Push(panel);
    }

    /// <summary>
    /// 栈顶面板出栈并隐藏，下面的面板恢复
    /// </summary>
    public void PopPanel() {
        if (panelStack.Count <= 0) {
            return;
        }
        panelStack.Pop().OnExit();
        if (panelStack.Count > 0) {
            panelStack.Peek().OnResume();
        }
    }

    /// <summary>
    /// Loads the panel on first use and keeps it for later pushes; a panel destroyed with its scene
    /// is loaded again.
    /// </summary>
    private BasePanel GetPanel(UIPanelType panelType) {
        BasePanel panel;
        if (panelDict.TryGetValue(panelType, out panel) && panel != null) {
            return panel;
        }
        string path;
        if (!panelPathDict.TryGetValue(panelType, out path)) {
            Debug.LogError("UIPanelType里没有面板: " + panelType);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null) {
            Debug.LogError("找不到面板预制体: " + path);
            return null;
        }
        GameObject instPanel = Object.Instantiate(prefab);
        instPanel.transform.SetParent(CanvasTransform, false);
        panel = instPanel.GetComponent<BasePanel>();
        panelDict[panelType] = panel;
        return panel;
    }

    /// <summary>
    /// 读取Resources/UIPanelType，面板类型和路径的列表
    /// </summary>
    private void ParseUIPanelTypeJson() {
        panelPathDict = new Dictionary<UIPanelType, string>();
        TextAsset ta = Resources.Load<TextAsset>("UIPanelType");
        if (ta == null) {
            Debug.LogError("Resources里没有UIPanelType");
            return;
        }
        PanelTypeJson jsonObject = JsonUtility.FromJson<PanelTypeJson>(ta.text);
        foreach (UIPanelInfo info in jsonObject.infos) {
            panelPathDict[info.panelType] = info.path;
        }
    }
}
