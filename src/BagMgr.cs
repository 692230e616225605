/*
 * Listens for Test3 and answers it by asking UIMgr to show ui_test1, logging once the show
 * callback runs. The static constructor registers the instance with EventMgr.
 */
using UnityEngine;
using VelroVia;
public class BagMgr : BaseMgr<BagMgr>, IEventListner {

    public eEventType[] ListenEvts {
        get {
            return new eEventType[] { eEventType.Test3 };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms) {
        switch (evt) {
            case eEventType.Test3:
                VelroVia.MonoSingleton<UIMgr>.Instance.ShowUI("ui_test1", () => {
                    LogDebug.Log("显示ui_test1完毕");
                });
                break;
        }
    }

    static BagMgr() {
        MonoSingleton<EventMgr>.Instance.RegistEvent(BagMgr.Instance);
    }

    public BagMgr() {
    }


}
