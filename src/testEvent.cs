/*
 * Test triggers for EventMgr. Awake initializes ABMgr and reads BagMgr.Instance, and the three
 * public methods dispatch Test1 with two strings, Test2 with one and Test3 with none.
 */
using UnityEngine;
using VelroVia;

public class testEvent:MonoBehaviour {
    void Awake() {
        MonoSingleton<ABMgr>.Instance.OnInit(null);
        var bag = BagMgr.Instance;

    }

    public void SendEvt1() {
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.Test1, "Test1", "逗比");
    }

    public void SendEvt2() {
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.Test2, "Test2");
    }

    public void SendEvt3() {
       MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.Test3);
    }

}
