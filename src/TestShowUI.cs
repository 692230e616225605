/*
 * Keyboard test for UIMgr. After ABMgr is initialized with a null path in Awake, pressing A or C
 * shows ui_test1 or ui_test2, and releasing B or D closes them.
 */
using UnityEngine;
using VelroVia;
public class TestShowUI:MonoBehaviour {
    void Awake() {
        MonoSingleton<ABMgr>.Instance.OnInit(null);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.A)) {
            MonoSingleton<UIMgr>.Instance.ShowUI("ui_test1", null);
        } else if (Input.GetKeyUp(KeyCode.B)) {
            MonoSingleton<UIMgr>.Instance.CloseUI("ui_test1");
        }
        if (Input.GetKeyDown(KeyCode.C)) {
            MonoSingleton<UIMgr>.Instance.ShowUI("ui_test2", null);
        } else if (Input.GetKeyUp(KeyCode.D)) {
            MonoSingleton<UIMgr>.Instance.CloseUI("ui_test2");
        }
    }
}
