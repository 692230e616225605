using System;
using System.Collections.Generic;
using UnityEngine;
namespace VelroVia
{
    /// <summary>
    /// 消息管理器
    /// @2019-06-28
    /// </summary>
    public class MessageMgr : MonoSingleton<MessageMgr>
    {
        /// <summary>
        /// 注册者缓存容器
        /// </summary>
        private Dictionary<ushort, List<IMsgReceiver>> m_receivers = new Dictionary<ushort, List<IMsgReceiver>>();

        /// <summary>
        /// 发送消息
        /// </summary>
        public void SendMsg( MsgPackage msg )
        {

        }

        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="msg"></param>
        public void ReceiveMsg(MsgPackage msg)
        {
            List<IMsgReceiver> list;
            // TryGetValue leaves list null for an id no one has registered, which is what the next
            // check relies on.
            m_receivers.TryGetValue( msg.ID , out list );
            if ( list == null )
            {
                Debug.LogErrorFormat("{0}没有注册者", msg.ID);
                PoolMgr.Instance.Release_MsgPackage( msg );
                return;
            }
            // The receivers are copied first, so those added to this id during dispatch are not
            // called in this pass, and one that unregisters during dispatch does not shift the rest.
            IMsgReceiver[] receivers = list.ToArray();
            for (int i = 0, len = receivers.Length; i < len; i++)
            {
                receivers[i].ReceiveMsg(msg);
            }
            // The package goes back to the pool only after every receiver has run, so receivers
            // must not keep msg or its Datas past ReceiveMsg.
            PoolMgr.Instance.Release_MsgPackage( msg );
        }

        /// <summary>
        /// 取消注册事件
        /// </summary>
        /// <param name="receiver"></param>
        public void UnRegistEvent( IMsgReceiver receiver )
        {
            foreach (var item in receiver.MsgIds)
            {
                if (m_receivers.ContainsKey(item))  
                {
                    // An emptied list stays in the map, so its id later dispatches to nobody and
                    // skips the error log.
                    m_receivers [ item ].Remove( receiver );
                }
            }
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        /// <param name="receiver"></param>
        public void RegistEvent(IMsgReceiver receiver)
        {
            foreach (var item in receiver.MsgIds)
            {
                if (!m_receivers.ContainsKey(item))
                {
                    m_receivers.Add( item , new List<IMsgReceiver>() { receiver } );
                }
                else
                {
                    // A duplicate registration is logged and ignored, so each receiver is called
                    // at most once per message.
                    if ( !m_receivers [ item ].Contains( receiver ) )
                    {
                        m_receivers [ item ].Add( receiver );
                    }
                    else
                    {
                        Debug.LogErrorFormat("{0}已经注册过id{1}的msg事件了", receiver , item );
                    }
                }
            }
        }
        /// <summary>
        /// 检查该消息是否已经被接收者注册了
        /// </summary>
        /// <param name="id"></param>
        /// <param name="receiver"></param>
        /// <returns></returns>
        public bool HasRegister( ushort id , IMsgReceiver receiver )
        {
            if ( !m_receivers.ContainsKey( id ) )
            {
                return false;
            }
            List<IMsgReceiver> list = m_receivers [ id ];
            return list.Contains( receiver );
            
        }
    }
}
