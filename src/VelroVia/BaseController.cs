namespace VelroVia
{
    /// <summary>
    /// 控制器基类。MVC框架中的C。
    /// 主要用于控制视图的行为逻辑，连接视图与数据。
    /// 使用时：在访问前一定要确保Set过View。(与BaseView中的使用相关联)
    /// </summary>
    public abstract class BaseController : IConttroller
    {
        /// <summary>
        /// 该backView中释放的资源请不要放在Reset中进行
        /// </summary>
        public abstract void Reset();
    }
}
