namespace VelroVia
{
    /// <summary>
    /// 连接地址
    /// </summary>
    public class IpData
    {
        /// <summary>
        /// Parsed with IPAddress.Parse, so this must be a literal address, not a host name.
        /// </summary>
        public string ip;
        public int port;
    }
}
