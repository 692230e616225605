/*
 * Manual test for sprite loading. Start wires the button to unloading, initializes ABMgr with a
 * null path and parses shaders. Each release of the right mouse button then loads the sprite named
 * assetName into img, either synchronously or by callback depending on isLoadSync.
 */
using UnityEngine;
using System;
using VelroVia;
using UnityEngine.UI;

public class ABTest:MonoBehaviour {
    public bool isLoadSync;
    public Button btn;
    public string assetName;
    public Image img;

    void Start() {
        btn.onClick.AddListener(() => UnloadUISpriteAB());
        MonoSingleton<ABMgr>.Instance.OnInit(null);
        MonoSingleton<ShaderMgr>.Instance.ParseShader();
    }

    void Update() {
        if (Input.GetMouseButtonUp(1)) {
            if (isLoadSync) {
                TestSync(assetName);
            } else {
                TestAsync(assetName);
            }
        }
    }

    void TestSync(string assetName) {
        Sprite sp = MonoSingleton<LoadMgr>.Instance.LoadUISpriteSync(assetName);
        img.sprite = sp;
    }

    void TestAsync(string assetName) {
        MonoSingleton<LoadMgr>.Instance.LoadUISpriteAsync(assetName, (Sprite sp) => {
            img.sprite = sp;
        });
    }

    void UnloadUISpriteAB() {
        // Only the text before the first '@' is passed, so "icon@ui" disposes "icon"; a name
        // without '@' is passed whole.
        MonoSingleton<LoadMgr>.Instance.DisposeGo(assetName.Split('@')[0]);
    }

}
