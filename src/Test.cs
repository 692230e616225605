/*
 * Shows a paged debug log: AppendLine writes into a shared static StringBuilder, and Update copies
 * it each frame into a hidden Text that persists across scenes. A button toggles the text's
 * visibility and adds power to the energy system.
 */
using System.Collections.Generic;
using System.Text;
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

public class Test : MonoBehaviour {
    public bool RunInEditor;

    private Text t;
    private Button b;
    private int row = 0;
    private int page = 0;
    private string _redStr = "<color=#ff0000ff>{0}</color>";
    void Start ()
    {
        t = GameTool.FindChild<Text>(this.transform, "Text");
        b = t.GetComponentInChildren<Button>();
        b.onClick.AddListener(() =>
        {
            // (a + 1) % 2 flips alpha between 1 and 0: an alpha of 1 gives 0, and 0 gives 1.
            t.color = new Color(1, 1, 1, (t.color.a + 1) % 2);
            MonoSingleton<EnergySystemMgr>.Instance.AddPower();
        });
        row = 0;
        page = 0;
        t.gameObject.SetActive(false);
        DontDestroyOnLoad(this.gameObject);
    }
	public void Update () {

	    t.text = TestText.ToString();
	}

    public static StringBuilder TestText = new StringBuilder();
    public void AppendLine(string value)
    {
        // After 30 lines the buffer is wiped and restarts with a red page number; that header does
        // not count toward row.
        if (row >= 30)
        {
            row = 0;
            page++;
            TestText.Remove(0, TestText.Length);
            TestText.AppendLine(string.Format(_redStr, page.ToString()));
        }
        row++;
        TestText.AppendLine(value);
    }
}
