namespace VelroVia
{
    /// <summary>
    /// 界面层级，数值即该层Canvas的sortingOrder
    /// </summary>
    public enum WindowLayer
    {
        UIHiden,
        Bottom,
        Medium,
        Top,
        TopMost,
    }

    /// <summary>
    /// 声音类型
    /// </summary>
    public enum SoundType
    {
        Music,
        Sound,
    }

    /// <summary>
    /// 资源包状态
    /// </summary>
    public enum eBundleState
    {
        None,
        Loading,
    }

    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum eNetWrokState
    {
        Success,
        Error,
        NotSupportIpv6,
    }

    /// <summary>
    /// 时间格式
    /// </summary>
    public enum eTimeType
    {
        /// <summary>
        /// 时:分:秒
        /// </summary>
        HMS,
        /// <summary>
        /// 分:秒
        /// </summary>
        MS,
    }

    /// <summary>
    /// 语言，名字即语言表的列名
    /// </summary>
    public enum eLanguageType
    {
        China,
        English,
    }
}
