namespace VelroVia
{
    /// <summary>
    /// 连接状态改变
    /// </summary>
    public delegate void NetworkConnectDelegate(eNetWrokState state);

    /// <summary>
    /// 收到消息
    /// </summary>
    public delegate void NetworkReceivMsgDelegate(MsgPackage msg);
}
