using System.Collections;using System.Collections.Generic;using UnityEngine;

namespace VelroVia 
{
    /// <summary>
    /// 视图控制器 - 每个视图Controller类都继承这个基类 
    /// </summary>
    public abstract class BaseViewController : BaseController ,IEventListner, IMsgReceiver
    {
        /// <summary>
        /// 该Controller的key值
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Registers only when the subclass declares events or message ids. Reset unregisters by
        /// the same tests, so those properties should give the same null-ness both times.
        /// </summary>
        private void OnInit(BaseView view)
        {
            Key = view.ViewKey;
            View = view;
            if (this.ListenEvts != null)
            {
                EventMgr.Instance.RegistEvent(this);
            }
            if (this.MsgIds != null)
            {
                MessageMgr.Instance.RegistEvent(this);
            }
        }

        /// <summary>
        /// View数据
        /// </summary>
        public virtual BaseView View { get; protected set; }

        /// <summary>
        /// 需要侦听的事件
        /// 提供virtual 是为了子类如果不用事件机制就不需要实现这个属性了。
        /// </summary>
        public virtual eEventType[] ListenEvts { get { return null; } }

        /// <summary>
        /// 事件调用回调- 具体事件派发请使用 EventMgr
        /// </summary>
        /// <param name="evt"> 事件类型 </param>
        /// <param name="parms"> 事件参数 </param>
        public virtual void ReceiveEvent(eEventType evt, params string[] parms) { }

        /// <summary>
        /// 关注的消息ID
        /// </summary>
        public virtual ushort[] MsgIds { get { return null; } }

        /// <summary>
        /// 收到消息
        /// </summary>
        /// <param name="msg"></param>
        public virtual void ReceiveMsg(MsgPackage msg) { }


        /// <summary>
        /// 设置UIView
        /// 请注意：传递null时只会清空View。
        /// </summary>
        public virtual void SetView(BaseView view)
        {
            if (view != null)
            {
                this.OnInit(view);
            }
            else
            {
                // null clears View but leaves Key and registrations unchanged. Reset is what
                // removes registrations.
                View = null;
            }
        }
        
        /// <summary>
        /// 退出时调用，移除事件监听 - MVC框架内部函数请勿直接调用，会自动调用
        /// </summary>
        public override void Reset()
        {
            if (this.ListenEvts != null)
            {
                EventMgr.Instance.UnRegistEvent(this);
            }
            if (this.MsgIds != null)
            {
                MessageMgr.Instance.UnRegistEvent(this);
            }
        }
    }
}
