/*
 * Keeps registered view controllers by key, one per key. On removal it calls the controller's
 * Reset, so the controller drops its event and message listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelroVia
{
    public class ViewControlMgr : BaseMgr<ViewControlMgr>
    {
        private Dictionary<string, BaseViewController> m_control = new Dictionary<string, BaseViewController>();

        public ViewControlMgr()
        {
        }

        public BaseViewController Get(string key)
        {
            BaseViewController control = null;
            m_control.TryGetValue(key, out control);
            return control;
        }

        public void Add(BaseViewController control)
        {
            // Key is set from the view in SetView, so a controller must have been given a view
            // before it is added.
            if(String.IsNullOrEmpty(control.Key))
            {
                throw new System.Exception("View controller key is null");
            }
            // A second controller with a taken key is ignored, and the first one stays.
            if (!m_control.ContainsKey(control.Key))
            {
                m_control.Add(control.Key, control);
            }
        }

        public void Remove(BaseViewController control)
        {
            Remove(control.Key);
        }

        public void Remove(string key)
        {
            BaseViewController control = Get(key);
            if (control != null)
            {
                m_control.Remove(key);

                control.Reset();
            }
        }
    }
}
