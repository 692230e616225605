/*
 * Runs the title screen: it plays a looping walk animation on each role object, pulses the prompt
 * text, and on a click shrinks a shader mask before loading the Battle scene. The _loading flag
 * blocks clicks during the initial timer and again once the fade has started.
 */
using System.Collections;
using System.Collections.Generic;
using VelroVia;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using DG.Tweening;
using AnimationState = Spine.AnimationState;

public class StartScene : MonoBehaviour
{
    public GameObject[] Roles;
    public Text PassText;
    public Image FadeImg;

    private Material material;

    private Color color_p = Color.white;
    private bool _loading;
    private float current;
    private float yVelocity;
    
    private void Start()
    {
        FadeImg.color = Color.clear;
        material = FadeImg.material;
        material.SetColor("_Color", Color.black);

        // With no roles, setup stops here, so _loading stays false and clicks work at once.
        if (MonoSingleton<InfoMgr>.Instance.RoleCount== 0) return;

        SkeletonGraphic sg = null;
        foreach (var child in Roles)
        {
            sg = child.AddComponent<SkeletonGraphic>();
            // Each role object's name must be a numeric role id, because int.Parse throws
            // otherwise.
            Tools.LoadAssetFormRoleInfo(sg, MonoSingleton<InfoMgr>.Instance.GetRoleInfo(int.Parse(child.name)));
            sg.AnimationState.SetAnimation(0, "walk", true);
        }

        _loading = true;
        MonoSingleton<TimerMgr>.Instance.AddTimer(1000,1,()=> { _loading = false; }, false, true )
            ;
    }
    private void Update()
    {
        // PingPong makes alpha rise from 0 to 1 and back every two seconds; at 1.5 s it is 0.5.
        color_p.a = Mathf.PingPong(Time.time, 1.0f);
        PassText.color = color_p;
    }

    public void OnClickStart()
    {
        if (_loading) return;

        // Stopping coroutines first ensures only one Fading runs at a time.
        StopAllCoroutines();
        StartCoroutine(Fading());
    }
    private IEnumerator Fading()
    {
        _loading = true;
        FadeImg.color = Color.black;
        material.SetVector("_Center",Vector4.zero);
        current = 1920;
        material.SetFloat("_Silder", current);
        // SmoothDamp with 0.2 s smoothing only approaches 0, so the loop ends at 40 and the value
        // is then set to 0 outright.
        while (current > 40)
        {
            current = Mathf.SmoothDamp(current, 0, ref yVelocity, 0.2f, float.MaxValue, Time.deltaTime);
            material.SetFloat("_Silder", current);
            yield return null;
        }

        material.SetFloat("_Silder", 0);
        FadeImg.color = Color.black;
        SceneMgr.Instance.LoadSettingScene("Battle");
    }

    private Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
    {
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world, canvas.GetComponent<Camera>(), out pos);
        return pos;
    }
}
