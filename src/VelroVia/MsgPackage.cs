/*
 * Pooled message holding an id and a byte array, where OnInit fills it and Release clears it for
 * reuse; with private setters, these two are the only writers.
 */
using UnityEngine;
namespace VelroVia
{
    /// <summary>
    /// 小写的p，protubuf，接收时只能解析一次，所以以大写P命名
    /// 
    /// 消息系统的核心消息结构体，包含消息ID以及二进制内容
    /// @2019-07-26
    /// </summary>
    public class MsgPackage : ICollectable
    {
        /// <summary>
        /// 消息ID
        /// </summary>
        public ushort ID { get; private set; }

        /// <summary>
        /// 消息二进制数据
        /// </summary>
        public byte[] Datas { get; private set; }
        public void OnInit( ushort id, byte[] datas )
        {
            ID = id;
            Datas = datas;
        }
        public void Release( )
        {
            ID = 0;
            // Dropping the reference leaves a pooled instance holding no old bytes.
            Datas = null;
        }
    }
}
