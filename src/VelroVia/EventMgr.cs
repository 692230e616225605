/*
 * Routes events by type to listener objects. Each listener names its event types through
 * ListenEvts and is kept in one HashSet per type. DispatchEvent calls every listener for a type at
 * once, on the caller's stack. Registration and removal go through coroutines: StartCoroutine runs
 * them at once up to their first yield, so outside a dispatch a change applies immediately. During
 * a dispatch they wait for the end of the frame, because changing a HashSet while a foreach walks
 * it throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VelroVia
{
    public class EventMgr : MonoSingleton<EventMgr>
    {
        /// <summary>
        /// Sets are created on first registration for a type and never removed, even once empty.
        /// </summary>
        private Dictionary<eEventType, HashSet<IEventListner>> m_listeners = new Dictionary<eEventType, HashSet<IEventListner>>();

        /// <summary> 当HashSet正在遍历中 </summary>
        private bool HashSetMoveNexting = false;

        /// <summary>
        /// One cached end-of-frame instruction is shared by every waiting coroutine rather than
        /// allocating one per call.
        /// </summary>
        WaitForEndOfFrame wfs = new WaitForEndOfFrame();

        /// <summary>
        /// 分发事件
        /// </summary>
        public void DispatchEvent(eEventType evt, params string[] parms)
        {
            // An event type nobody ever registered for is ignored.
            if (!m_listeners.ContainsKey(evt))
            {
                return;
            }

            // A dispatch from inside a listener leaves the flag as the outer dispatch set it, and a
            // listener that throws does not leave it set.
            bool _outerMoveNexting = HashSetMoveNexting;
            HashSetMoveNexting = true;

            HashSet<IEventListner> _listeners = m_listeners[evt];
            try
            {
                foreach (var item in _listeners)
                {
                    // Listeners run in HashSet order, which is not the order they registered in.
                    item.ReceiveEvent(evt, parms);
                }
            }
            finally
            {
                HashSetMoveNexting = _outerMoveNexting;
            }
        }

        /// <summary>
        /// 移除某个事件
        /// </summary>
        public void UnRegistEvent(IEventListner listener)
        {
            foreach (eEventType listenEvt in listener.ListenEvts)
            {
                UnRegistEvent(listenEvt, listener);
            }
        }

        private void UnRegistEvent(eEventType evt, IEventListner listener)
        {
            // Removal for a type that has no set yet does nothing.
            if (m_listeners.ContainsKey(evt))
            {
                StartCoroutine(_UnRegistEvent(evt, listener));
            }
        }

        IEnumerator _UnRegistEvent(eEventType evt, IEventListner listener)
        {
            if (HashSetMoveNexting)
            {
                yield return wfs;
            }
            // After the wait, the listener is taken out of the set for this one type only.
            m_listeners[evt].Remove(listener);
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        public void RegistEvent(IEventListner listener)
        {
            foreach (eEventType listenEvt in listener.ListenEvts)
            {
                RegistEvent(listenEvt, listener);
            }
        }

        private void RegistEvent(eEventType evt, IEventListner listener)
        {
            StartCoroutine(_RegistEvent(evt, listener));
        }

        IEnumerator _RegistEvent(eEventType evt, IEventListner listener)
        {
            if (HashSetMoveNexting)
            {
                yield return wfs;
            }

            HashSet<IEventListner> _list;
            // A listener already in the set is not added twice, so repeated registration still
            // yields one call per dispatch.
            if (m_listeners.ContainsKey(evt))
            {
                if (!m_listeners[evt].Contains(listener))
                {
                    m_listeners[evt].Add(listener);
                }
            }
            else
            {
                _list = new HashSet<IEventListner>();
                _list.Add(listener);
                m_listeners.Add(evt, _list);
            }
        }
    }
}
