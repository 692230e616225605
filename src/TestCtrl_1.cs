/*
 * Controller that listens for Test1 and Test2 and appends a line describing each to its TestView_1
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using VelroVia;

public class TestCtrl_1:BaseViewController {
    private eEventType[] m_types = new eEventType[] { eEventType.Test1, eEventType.Test2 };
    public override eEventType[] ListenEvts {
        get {
            return m_types;
        }

    }

    public override void ReceiveEvent(eEventType evt, params string[] parms) {
        TestView_1 tmpView = View as TestView_1;
        switch (evt) {
            case eEventType.Test1:
                // Test1 needs at least two parameters and Test2 at least one; fewer makes the
                // index access throw.
                tmpView.SetText("TestCtrl_1接收到事件:" + parms[0] + ">>>>>" + parms[1] + "\n");
                break;
            case eEventType.Test2:
                tmpView.SetText("TestCtrl_1接收到事件:" + parms[0] + "\n");
                break;
        }
    }
}
