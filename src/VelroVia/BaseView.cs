/*
 * Abstract base for UI panels. On Awake each view registers itself with UIMgr under its serialized
 * viewKey. It then attaches to a controller that ViewControlMgr stores under the same key, reusing
 * an existing one or creating one through CreateController. On destroy it unregisters and detaches
 * from that controller, so the controller outlives the view and is bound to the next instance
 * loaded for the key. Show and Close only toggle the GameObject; UIMgr decides which layer it sits
 * under.
 */
using UnityEngine;

/// <summary>
/// 所有的界面都是BaseView
/// </summary>

namespace VelroVia
{
  public abstract class BaseView : MonoBehaviour, IView
  {
    /// <summary>
    /// 设置viewName,先给viewName赋值，再Init
    /// </summary>

    [SerializeField] private string viewKey = string.Empty;

    /// <summary>
    ///  preload按照level打开界面
    /// </summary>
    public WindowLayer layer =  WindowLayer.Bottom;

    public string ViewKey { get { return viewKey; } }

    #region 生命周期接口
    protected virtual void Awake()
    {
      OnInit();
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnDisable()
    {

    }

    protected virtual void OnDestroy()
    {
      // Skipped when no UIMgr instance exists, so destroying a view never needs the manager.
      if (MonoSingleton<UIMgr>.HasInstance)
        MonoSingleton<UIMgr>.Instance.UnRegisterUI(this);

      var vc = BaseMgr<ViewControlMgr>.Instance.Get(viewKey);
      if (vc != null)
      {
        // Only the controller's reference to this view is cleared; the controller itself stays
        // stored in ViewControlMgr.
        vc.SetView(null);
      }
    }

    #endregion

    protected Animator m_anim;

    /// <summary>
    /// 这个界面的Controller,这玩意儿生命周期内保持不变
    /// </summary>
    protected BaseViewController Controller
    {
      get;
      private set;
    }

    /// <summary>
    /// UI初始化
    /// </summary>
    protected void OnInit()
    {
      // The Animator is optional; GetComponent leaves m_anim null when there is none.
      m_anim = this.transform.GetComponent<Animator>();
      MonoSingleton<UIMgr>.Instance.RegisterUI(this);

      var vc = BaseMgr<ViewControlMgr>.Instance.Get(ViewKey);
      // No controller is stored for this key yet, so build one and store it for later instances
      // with the same key to reuse. If CreateController returns null, Controller stays null and
      // nothing is stored.
      if (vc == null)
      {
        Controller = CreateController();
        if (Controller != null)
        {
          Controller.SetView(this);
          BaseMgr<ViewControlMgr>.Instance.Add(Controller);
        }
      }
      else
      {
        // Reuse the stored controller and point it at this new instance.
        Controller = vc;
        Controller.SetView(this);
      }
    }

    #region 实现IView
    /// <summary>
    /// 显示面板
    /// </summary>
    public virtual void Show()
    {
      this.gameObject.SetActive(true);
    }

    public virtual void Close()
    {
      this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 重置界面
    /// ** 调用前提
    /// 有些子类在Awake和Start阶段才缓存组件
    /// </summary>
    public virtual void Reset()
    {

    }
    #endregion

    #region Abstract

    /// <summary>
    /// 创建ViewController
    /// </summary>
    /// <returns></returns>
    protected abstract BaseViewController CreateController();


    #endregion



  }
}
