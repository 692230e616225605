/*
 * Frames an outgoing message as one byte packet: NetWorkMgr's protocol tag, a 32-bit length, the
 * 16-bit message id, then the payload. Each header field is written in BitConverter's machine byte
 * order. The string overload first encodes the text as UTF-8.
 */
using System;
using System.Collections.Generic;
namespace VelroVia
{
  using VelroVia.Network;
  public class MsgTools
  {
    /// <summary>
    /// 序列化为服务器可用的二进制(字节)数据包
    /// </summary>
    /// <param name="msgId"></param>
    /// <param name="msgData"></param>
    /// <returns></returns>
    public static byte[] SerializeMsg(ushort msgId, byte[] data)
    {
      //消息体长度
      int msgLength = 8 + data.Length;

      byte[] bytesTag = BitConverter.GetBytes(NetWorkMgr.PROTO_TAG);
      // The length field holds the payload size plus 8, so a 10-byte payload writes 18; a null
      // payload throws at data.Length.
      byte[] bytesMsgLen = BitConverter.GetBytes(msgLength);
      byte[] bytesMsgId = BitConverter.GetBytes(msgId);

      //把传入的id和数据转换为协议定义的字节数组
      List<byte> listMsg = new List<byte>(msgLength);
      listMsg.AddRange(bytesTag);
      listMsg.AddRange(bytesMsgLen);
      listMsg.AddRange(bytesMsgId);
      listMsg.AddRange(data);
      return listMsg.ToArray();
    }

    public static byte[] SerializeMsg(ushort msgId, string msgData)
    {
      byte[] value = System.Text.Encoding.UTF8.GetBytes(msgData);
      return SerializeMsg(msgId, value);
    }
  }
}
