/*
 * TestView_1 builds a TestCtrl_1 controller and appends text with SetText, while testView_2
 * returns no controller.
 */
using UnityEngine;
using UnityEngine.UI;
using VelroVia;

public class TestView_1:BaseView {
    public Text text;
    protected override BaseViewController CreateController() {
        return new TestCtrl_1();
    }

    public void SetText(string val) {
        text.text += val;
    }

}

public class testView_2:BaseView {
    protected override BaseViewController CreateController() {
        return null;
    }
}
