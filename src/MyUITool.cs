/*
 * Adds a delayed close to UIMgr: a coroutine run on the manager waits the given seconds of scaled
 * time, calls handle, then closes the view by its key.
 */
using System;
using System.Collections;
using UnityEngine;

    public static class MyUITool
    {
        public static void CloseUI(this VelroVia.UIMgr mgr,string viewKey,Action handle,float delayTime)
        {
            mgr.StartCoroutine(Closing(mgr,viewKey, handle, delayTime));
        }

        public static IEnumerator Closing(VelroVia.UIMgr mgr, string viewKey, Action handle, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            handle();
            mgr.CloseUI(viewKey);
        }
    }
