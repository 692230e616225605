/*
 * Unity-side front for the socket client. OnInit subscribes to NetWorkMgr's connect-state and
 * receive events and then starts the connection. Received packages are queued and handed to
 * MessageMgr, at most one per frame in Update. Connect-state changes are printed and re-raised
 * through ConnectStateEvent. SendMsg encodes text as UTF-8 before passing it on, and OnDestroy
 * unsubscribes and disposes the client.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using VelroVia.Network;
using UnityEngine;

namespace VelroVia
{
    public class NetMgr : MonoSingleton<NetMgr>
    {
        /// <summary>
        /// 连接远端状态字段
        /// </summary>
        public event NetworkConnectDelegate ConnectStateEvent;

        private Queue<MsgPackage> m_msgQueue = new Queue<MsgPackage>();

        private void Update()
        {
            // Only one package is handed on per frame, so a backlog of three takes three frames to
            // drain.
            if (m_msgQueue.Count > 0)
            {
                MsgPackage _msg = m_msgQueue.Dequeue();
                MessageMgr.Instance.ReceiveMsg(_msg);
            }
        }

        private void OnDestroy()
        {
            NetWorkMgr.Instance.ConnectStateEvent -= ConnectState;
            NetWorkMgr.Instance.ReceiveMsgEvent -= ReceiveMsgEvent;
            // Dispose stops the socket, and it is called after the handlers are detached, so
            // nothing is raised into this destroyed object.
            NetWorkMgr.Instance.Dispose();
        }

        public void OnInit(IpData data, bool isIpv6 = false)
        {
            // Subscribed once, so a retry after an error connects like a first connect.
            NetWorkMgr.Instance.ConnectStateEvent -= ConnectState;
            NetWorkMgr.Instance.ConnectStateEvent += ConnectState;
            NetWorkMgr.Instance.ReceiveMsgEvent -= ReceiveMsgEvent;
            NetWorkMgr.Instance.ReceiveMsgEvent += ReceiveMsgEvent;

            // 连接
            NetWorkMgr.Instance.Start(data, isIpv6);
        }

        /// <summary>
        /// 发送消息 供外部类调用
        /// </summary>
        /// <param name="msgId"></param>
        /// <param name="content"></param>
        public void SendMsg(ushort msgId, string content)
        {
            NetWorkMgr.Instance.SendMsg(msgId, Encoding.UTF8.GetBytes(content));
        }

        private void ConnectState(eNetWrokState state)
        {
            print(state);
            if (ConnectStateEvent != null)
            {
                // Raised without a null-conditional, so the handler copy check above is what keeps
                // an empty event from throwing.
                ConnectStateEvent(state);
            }
        }

        private void ReceiveMsgEvent(MsgPackage msg)
        {
            m_msgQueue.Enqueue(msg);
        }

        /// <summary>
        /// 接收消息 处理之前
        /// </summary>
        /// <param name="bs">msg</param>
        private void ReceivMsg(byte[] bs)
        {
            ushort _id = 0;
            byte[] _byteDatas = null;
            // Builds a package with id 0 and no data, taken from the shared pool.
            MsgPackage _mp = PoolMgr.Instance.Get_MsgPackage(_id, _byteDatas);
            m_msgQueue.Enqueue(_mp);
        }
    }
}
