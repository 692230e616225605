/*
 * TCP client that frames and unframes messages. Start records the address, and Connect first calls
 * Stop, then opens and connects a socket synchronously and begins an async receive.
 * ReceiveMsgHandle runs on a socket thread: it appends the received bytes to m_allByteDatas under
 * m_lock, and CheckReceiveHandle cuts complete packets into MsgPackages. The DispatchMsg
 * coroutine, hosted on NetMgr, takes one package per frame end and raises ReceiveMsgEvent, and it
 * reports a lost connection as Error only once the queue is empty. A packet is a 2-byte tag, a
 * 4-byte total length that includes the 8-byte header, a 2-byte id and then the body, all read
 * with BitConverter's machine byte order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace VelroVia.Network
{
    public class NetWorkMgr : BaseMgr<NetWorkMgr>
    {
        /// <summary>
        /// The first two bytes of every incoming packet must equal this value, or the buffered
        /// bytes are thrown away.
        /// </summary>
        public static readonly ushort PROTO_TAG = 12345;
        // 主socket
        private Socket m_socket;

        // 连接ip地址
        private IpData m_ipData;

        /// <summary>
        /// A single read fills at most these 1024 bytes, and a longer packet is assembled over
        /// several callbacks.
        /// </summary>
        private byte[] m_bytes = new byte[1024];

        // 接受到的总数据
        private List<byte> m_allByteDatas = new List<byte>();

        //接收后包装的消息体容器
        private Queue<MsgPackage> m_msgPakages = new Queue<MsgPackage>();

        // socket线程和主线程共用上面两个容器和m_socket 用它加锁
        private readonly object m_lock = new object();

        // 连接断开了(服务端关闭 收发出错) 主线程分发完已收到的消息后报Error
        private bool m_lost;

        // 跑分发协程的NetMgr
        private NetMgr m_dispatcher;

        public event NetworkConnectDelegate ConnectStateEvent;
        public event NetworkReceivMsgDelegate ReceiveMsgEvent;

        public void Start(IpData ipData, bool isIpv6 = false)
        {
            m_ipData = ipData;
            // The connect blocks the calling thread until it succeeds or fails.
            Connect(ipData, isIpv6);

            // start dispatch msg 每个NetMgr只起一个
            if (m_dispatcher != NetMgr.Instance)
            {
                // Remembering the host stops a second Start from running a second dispatch loop
                // that would also drain the queue.
                m_dispatcher = NetMgr.Instance;
                m_dispatcher.StartCoroutine(DispatchMsg());
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public void SendMsg(ushort msgId, byte[] data)
        {
            // socket存在 且连上
            if (m_socket != null && m_socket.Connected)
            {
                try
                {
                    byte[] _datas = MsgTools.SerializeMsg(msgId, data);
                    // Send is synchronous, so the caller waits until the framed bytes are handed
                    // to the socket.
                    m_socket.Send(_datas);
                }
                catch (Exception e)
                {
                    LogDebug.Log("发送消息失败==>" + e.Message);
                    // A failed send counts as a lost connection only if the socket no longer
                    // reports itself connected. DispatchMsg then raises Error on the main thread.
                    if (!m_socket.Connected)
                    {
                        lock (m_lock) m_lost = true;
                    }
                }
            }
        }

        /// <summary>
        /// 分发消息
        /// </summary>
        private IEnumerator DispatchMsg()
        {
            while (true)
            {
                // At most one package is dispatched per frame end, so five packets in one read
                // take five frames. Error is raised only after the queue is empty, so messages
                // that arrived before the close are delivered first.
                yield return new WaitForEndOfFrame();
                lock (m_lock)
                {
                    if (m_msgPakages.Count > 0)
                    {
                        MsgPackage _msg = m_msgPakages.Dequeue();
                        // The handler runs while m_lock is held, so the receive callback waits
                        // until it returns.
                        DispatchReceiveMsgEvent(_msg);
                    }
                    else if (m_lost)
                    {
                        m_lost = false;
                        DispatchConnectStateEvent(eNetWrokState.Error);
                    }
                }
            }
        }

        /// <summary>
        /// 连接远端
        /// </summary>
        /// <param name="ipd">ip address</param>
        private void Connect(IpData ipd, bool isIpv6 = false)
        {
            // Closing the previous socket and clearing leftover bytes first means a reconnect
            // never parses half a packet from the old connection.
            Stop();

            if (isIpv6)
            {
                if (!System.Net.Sockets.Socket.OSSupportsIPv6)
                {
                    LogDebug.LogErrorFormat("网络连接出错==>不支持ipv6");
                    DispatchConnectStateEvent(eNetWrokState.NotSupportIpv6);
                    return;
                }
                m_socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            }
            else
            {
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            try
            {
                // IPAddress.Parse accepts only a literal address. A host name throws, which the
                // catch below turns into Error.
                m_socket.Connect(IPAddress.Parse(m_ipData.ip), m_ipData.port);

                // start receive msg
                m_socket.BeginReceive(m_bytes, 0, 1024, SocketFlags.None, ReceiveMsgHandle, m_socket);

                if (m_socket.Connected)
                {
                    DispatchConnectStateEvent(eNetWrokState.Success);
                }
            }
            catch (Exception e)
            {
                LogDebug.LogErrorFormat("网络连接出错==>{0}", e.Message);
                DispatchConnectStateEvent(eNetWrokState.Error);
            }
        }

        /// <summary>
        /// 收到服务端返回的消息
        /// </summary>
        private void ReceiveMsgHandle(IAsyncResult ar)
        {
            try
            {
                Socket _socket = ar.AsyncState as Socket;
                // EndReceive throws if the socket was closed meanwhile, for example by Stop. The
                // catch below checks whether the socket was still current.
                int _length = _socket.EndReceive(ar);

                lock (m_lock)
                {
                    // 已Stop或换了新socket
                    if (_socket != m_socket)
                    {
                        return;
                    }
                    // 0字节 服务端关闭了连接
                    if (_length == 0)
                    {
                        m_lost = true;
                        return;
                    }

                    // Only the first _length bytes are copied, because the rest of m_bytes may
                    // still hold data from an earlier read.
                    for (int i = 0; i < _length; i++)
                    {
                        m_allByteDatas.Add(m_bytes[i]);
                    }

                    CheckReceiveHandle();

                    // The next receive is started only after the parse, while still under the
                    // lock, so reads never overlap on m_bytes.
                    m_socket.BeginReceive(m_bytes, 0, 1024, SocketFlags.None, ReceiveMsgHandle, m_socket);
                }
            }
            catch (Exception e)
            {
                LogDebug.LogErrorFormat("接收消息出错==>{0}", e.Message);
                lock (m_lock)
                {
                    // Stop关掉的旧socket不算断开
                    if (ar.AsyncState == m_socket)
                    {
                        m_lost = true;
                    }
                }
            }
        }

        /// <summary>
        /// 检测消息数据是否完整
        /// </summary>
        private void CheckReceiveHandle()
        {
            // Must be called with m_lock held. Worked example: a packet whose length field reads
            // 11 waits until 11 bytes are buffered. It takes the id from bytes 6–7 and the 3-byte
            // body from bytes 8–10, then removes those 11 bytes.
            if (m_allByteDatas.Count >= 2)
            {
                List<byte> _tag = m_allByteDatas.GetRange(0, 2);
                ushort _tagNum = BitConverter.ToUInt16(_tag.ToArray(), 0);
                // 确保消息包头是正确的
                if (_tagNum == PROTO_TAG)
                {
                    if (m_allByteDatas.Count >= 6)
                    {
                        List<byte> _length = m_allByteDatas.GetRange(2, 4);
                        int _fullCount = BitConverter.ToInt32(_length.ToArray(), 0);
                        // The length field counts the whole packet, so the 8 header bytes are
                        // subtracted to get the body size.
                        int _bodycount = _fullCount - 8;
                        if (m_allByteDatas.Count >= _fullCount)
                        {
                            // 包头都在
                            List<byte> _idByteData = m_allByteDatas.GetRange(6, 2);
                            ushort _idNum = BitConverter.ToUInt16(_idByteData.ToArray(), 0);
                            byte[] _data = m_allByteDatas.GetRange(8, _bodycount).ToArray();
                            m_allByteDatas.RemoveRange(0, _fullCount);
                            // 加入到消息队列 等待处理
                            MsgPackage _mp = PoolMgr.Instance.Get_MsgPackage(_idNum, _data);
                            m_msgPakages.Enqueue(_mp);
                            // Recursing parses any further complete packets that arrived in the
                            // same read.
                            CheckReceiveHandle();
                        }
                    }
                }
                else
                {
                    // A wrong tag discards everything buffered, so parsing restarts with the next
                    // bytes to arrive.
                    m_allByteDatas.Clear();
                }
            }
        }

        /// <summary>
        /// 清理之前的消息没处理的
        /// </summary>
        private void ClearReceiveBytes()
        {
            m_allByteDatas.Clear();
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void Stop()
        {
            // Taken under the lock so a receive callback running now sees the socket change and
            // drops its data.
            lock (m_lock)
            {
                ClearReceiveBytes();
                m_lost = false;

                // clear old socket
                if (m_socket != null)
                {
                    try
                    {
                        // If the orderly shutdown throws, for example because the socket never
                        // connected, the catch still closes it and clears the field.
                        m_socket.Disconnect(false);
                        m_socket.Shutdown(SocketShutdown.Both);
                        m_socket.Close();

                        m_socket = null;
                    }
                    catch (Exception)
                    {
                        m_socket.Close();
                        m_socket = null;
                    }
                }
            }
        }

        /// <summary>
        /// 分发连接状态
        /// </summary>
        private void DispatchConnectStateEvent(eNetWrokState state)
        {
            if (ConnectStateEvent != null)
            {
                ConnectStateEvent(state);
            }
        }

        /// <summary>
        /// 分发接受到消息的事件
        /// </summary>
        /// <param name="msg"></param>
        private void DispatchReceiveMsgEvent(MsgPackage msg)
        {
            if (ReceiveMsgEvent != null)
            {
                ReceiveMsgEvent(msg);
            }
        }
    }
}
