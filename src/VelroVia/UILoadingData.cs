/*
 * Pooled record of one pending request to open a UI view: the view name to load, the callback to
 * run once it is shown, and a completion flag. OnInit fills it when it is taken for a request, and
 * UIMgr sets IsComplete when the load callback fires. Release resets all three fields.
 */
using UnityEngine;
namespace VelroVia
{
    public class UILoadingData : ICollectable
    {
        /// <summary>
        /// 窗口ID
        /// </summary>
        private string m_viewName;
        /// <summary>
        ///  回调函数
        /// </summary>
        private System.Action m_completeHandle;

        private bool m_iscomplete;



        public void OnInit(string viewName, System.Action handle)
        {
            m_iscomplete = false;
            m_viewName = viewName;
            m_completeHandle = handle;
        }

        public string ViewName
        {
            get
            {
                return m_viewName;
            }
        }

        public System.Action Handle
        {
            get
            {
                return m_completeHandle;
            }
        }

        public bool IsComplete
        {
            get
            {
                return m_iscomplete;
            }
            set
            {
                m_iscomplete = value;
            }
        }

        public void Release()
        {
            m_iscomplete = false;
            m_completeHandle = null;
            m_viewName = null;
        }

    }
}
