namespace VelroVia
{
    /// <summary>
    /// 可回收到对象池的对象
    /// </summary>
    public interface ICollectable
    {
        /// <summary>
        /// 回收时清空数据
        /// </summary>
        void Release();
    }

    /// <summary>
    /// 事件监听者，由EventMgr注册和分发
    /// </summary>
    public interface IEventListner
    {
        /// <summary>
        /// 需要侦听的事件
        /// </summary>
        eEventType[] ListenEvts { get; }

        /// <summary>
        /// 事件调用回调
        /// </summary>
        void ReceiveEvent(eEventType evt, params string[] parms);
    }

    /// <summary>
    /// 消息接收者，由MessageMgr按消息ID分发
    /// </summary>
    public interface IMsgReceiver
    {
        /// <summary>
        /// 关注的消息ID
        /// </summary>
        ushort[] MsgIds { get; }

        /// <summary>
        /// 收到消息
        /// </summary>
        void ReceiveMsg(MsgPackage msg);
    }

    /// <summary>
    /// 视图。MVC框架中的V
    /// </summary>
    public interface IView
    {
        void Show();
        void Close();
        void Reset();
    }

    /// <summary>
    /// 控制器。MVC框架中的C
    /// </summary>
    public interface IConttroller
    {
        void Reset();
    }
}
