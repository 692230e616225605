// The Tests scene (`--scene Tests`): the debug scripts that sit in no shipped scene, each on an
// object with the fields and the small UI it binds. It starts without the CheckUpdate boot: TestCheck
// runs the update check (the bundles reach the persistent folder), UITest is the debug boot (bundle
// table and infos after one second), and the scripts that read bundles wake once that boot is done.
using System.IO;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class TestsScene
{
    public static void Build()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("TestCheck", typeof(TestCheck));
        new GameObject("UITest", typeof(UITest));
        new GameObject("FPS", typeof(FPS)).GetComponent<FPS>().isShow = true;
        new GameObject("DatabaseTest", typeof(DatabaseTest));
        // The panel stack's own root: it pushes the Battle panel on the Canvas; its CloseBtn pops it.
        new GameObject("Canvas", typeof(Canvas));
        new GameObject("GameRoot", typeof(GameRoot));

        // The on-screen log that LogDebug fills; Test hides it at start and ShowLog shows it again.
        GameObject log = Ui("TestLog", null, typeof(Canvas));
        GameObject text = Ui("Text", log, typeof(Text));
        Ui("AddEnergy", text, typeof(Button));
        Ui("ShowLog", log, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => text.SetActive(true));
        log.AddComponent<Test>();

        // The Spine examples: Space hits the skeleton (a role's data: idle, hit, death) and empties its gauge.
        GameObject boy = new GameObject("Spineboy");
        boy.SetActive(false);
        SkeletonAnimation anim = boy.AddComponent<SkeletonAnimation>();
        anim.skeletonDataAsset = (SkeletonDataAsset)StandIn.AssetFiles.Load(Path.Combine(Application.dataPath, "Art/ab/skeletondata/Whelp1_SkeletonData.skel"), typeof(SkeletonDataAsset), null);
        anim.loop = true;
        anim.AnimationName = "idle";
        AttackSpineboy attack = boy.AddComponent<AttackSpineboy>();
        attack.spineboy = anim;
        attack.gauge = new GameObject("Gauge", typeof(SpineGauge)).GetComponent<SpineGauge>();
        attack.gauge.fillPercent = 1;
        attack.healthText = Ui("Health", Ui("SpineboyUI", null, typeof(Canvas)), typeof(Text)).GetComponent<Text>();
        attack.healthText.text = "100/100";
        boy.SetActive(true);
        new GameObject("Rotator", typeof(Rotator));

        // The scripts that read bundles, asleep until the debug boot has read the table and the infos.
        GameObject debug = new GameObject("Debug");
        debug.SetActive(false);
        new GameObject("AfterBoot", typeof(AfterBoot)).GetComponent<AfterBoot>().wake = debug;
        Child("TestShowUI", debug, typeof(TestShowUI));
        TestSound sound = Child("TestSound", debug, typeof(TestSound)).GetComponent<TestSound>();
        sound.musicName = "clip_mybg";
        sound.clipName = "clip_explod";
        GameObject events = Ui("testEvent", debug, typeof(Canvas), typeof(testEvent));
        testEvent ev = events.GetComponent<testEvent>();
        Ui("Evt1", events, typeof(Button)).GetComponent<Button>().onClick.AddListener(ev.SendEvt1);
        Ui("Evt2", events, typeof(Button)).GetComponent<Button>().onClick.AddListener(ev.SendEvt2);
        Ui("Evt3", events, typeof(Button)).GetComponent<Button>().onClick.AddListener(ev.SendEvt3);
        ABTest ab = Ui("ABTest", debug, typeof(Canvas), typeof(ABTest)).GetComponent<ABTest>();
        ab.assetName = "alt_role@1.png";
        ab.img = Ui("Image", ab.gameObject, typeof(Image)).GetComponent<Image>();
        ab.btn = Ui("Unload", ab.gameObject, typeof(Button)).GetComponent<Button>();
    }

    private static GameObject Child(string name, GameObject parent, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (System.Type c in components) go.AddComponent(c);
        return go;
    }

    private static GameObject Ui(string name, GameObject parent, params System.Type[] components)
    {
        System.Type[] all = new System.Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Child(name, parent, all);
    }
}

/// <summary>Wakes the given object once the debug boot (UITest) has read the infos.</summary>
public class AfterBoot : MonoBehaviour
{
    public GameObject wake;

    void Update()
    {
        if (!InfoMgr.HasInstance || InfoMgr.Instance.IllustrationsList == null) return;
        wake.SetActive(true);
        Destroy(gameObject);
    }
}
