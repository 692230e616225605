 /*
  * Runs the combine (Compound) sequence. Play loads both source role sprites, looks up the result
  * role by id and, only when it exists and is not a Boss, fills the name, intro, art, bomb and
  * talent UI and picks candidate roles of the same level. It then logs an analytics event and
  * starts the "Compound" clip. AnimStart, ChangeRoleImg, SmokeExplode and OnShow rely on the
  * success flag, counter, offset and candidate array that Play sets, so Play must run first. On
  * failure the smoke turns black, the clip slows and the return callback fires when the explode
  * animation ends. On success OnShow scrolls the Offset texture and lets OnClickCompound return
  * after three seconds.
  */
 using DG.Tweening;
using VelroVia;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MianBaoJiEvent : MonoBehaviour
{
    public System.Action OnClickReturn;

    public SkeletonGraphic SmokeAnim;
    public Transform MianBaoJi;
    public Material Offset;
    public Image RoleImg;
    public Image LeftRoleImg;
    public Image RightRoleImg;
    public GameObject FadeBg;
    public GameObject FadeOffset;
    public SkeletonGraphic Role;
    public Text NameText;
    public Text IntroduceText;
    public GameObject Fx;
    public Image BombImg;
    public HorizontalLayoutGroup TalentObj;

    private Material _roleFade;
    private Animation _anim;
    private bool success;
    private GameObject _fx_ShowWhelp2;

    private Material roleFade
    {
        get
        {
            // Read from RoleImg once and then reused, so every later color change goes to the same
            // material object.
            return _roleFade ?? (_roleFade = RoleImg.material);
        }
    }

    private readonly string _animName = "Compound";

    public Vector2 OffsetVector = new Vector2(-1, 1);
    private bool _canOffset;
    private Color[] colors = new Color[] { Color.white, Color.black };
    private bool _canReturn;

    public void Play(int id_L, int id_R, int id)
    {
        if (_anim == null)
        {
            _anim = GetComponent<Animation>();
        }
        // SmokeExplode drops the speed to 0.1 on failure, so it is reset here or the next run
        // would start slowed.
        _anim[_animName].speed = 1;
        // The effect is loaded once, parked at z = 1 and kept hidden until OnShow.
        if (_fx_ShowWhelp2 == null)
        {
            _fx_ShowWhelp2 = MonoSingleton<LoadMgr>.Instance.LoadGameObject("fx_ShowWhelp2");
            _fx_ShowWhelp2.transform.position = new Vector3(0, 0, 1);
            _fx_ShowWhelp2.SetActive(false);
        }
        SmokeAnim.color = Color.white;
        Tools.LoadRoleSprite(LeftRoleImg, id_L, true);
        Tools.LoadRoleSprite(RightRoleImg, id_R, true);
        Dictionary<string, string> par = new Dictionary<string, string>();
        if (id > 0)
        {
            SaveRoleInfo info = MonoSingleton<InfoMgr>.Instance.GetSaveRoleFromOnlyId(id);
            // A Boss result counts as a failure even though the id resolved.
            if (info.Info.CatchType != RoleInfo.RoleCatchType.Boss)
            {
                success = true;
                NameText.text = info.Nickname;
                IntroduceText.text = info.Info.Introduce;
                Tools.LoadAssetFormRoleInfo(Role, info.Info);
                Tools.LoadBombSprite(BombImg, info.Bomb, true);
                LoadTalentUi(info.TalentDatas);
                par.Add("成功", info.Nickname);
                List<RoleInfo> lists;
                // If no roles are found for the level, the previous candidate array is kept.
                if (MonoSingleton<InfoMgr>.Instance.GetRolesFormLevel(info.Level, out lists))
                {
                    tarRoles = lists.ToArray();
                }
                // Integer Random.Range excludes the max, so offset is 0 or 1 and only shifts which
                // candidate appears first.
                offset = UnityEngine.Random.Range(0, 2);
            }
            else
            {
                success = false;
                par.Add("失败", "空");
            }
        }
        else
        {
            success = false;
            par.Add("失败", "空");
        }
        Umeng.Analytics.Event("event_Compound", par);
        _anim.Play(_animName);
        _canOffset = false;
    }

    private TalentUi[] talentUis;
    private void LoadTalentUi(TalentData[] data)
    {
        // Talent widgets from the previous run are destroyed before new ones are parented under
        // TalentObj.
        if (talentUis != null)
        {
            for (int i = 0; i < talentUis.Length; i++)
            {
                Destroy(talentUis[i].gameObject);
            }
        }
        talentUis = Tools.LoadTalentUiFromDatas(data);
        foreach (TalentUi i in talentUis)
        {
            i.transform.SetParent(TalentObj.transform, false);
        }
    }

    public void AnimStart()
    {
        roleFade.color = Color.white;
        SmokeAnim.gameObject.SetActive(true);
        MianBaoJi.DOShakeRotation(3, 7).SetEase(Ease.Linear);
        // Restarting the counter makes ChangeRoleImg begin from the same point in the cycle each
        // run.
        count = 0;
    }

    public void SmokeExplode()
    {
        // The Complete handler is attached to the new track entry on each call and resets the
        // smoke to the looping "mao" animation before hiding it.
        SmokeAnim.AnimationState.SetAnimation(0, "zha", false).Complete += (entry) =>
        {
            SmokeAnim.AnimationState.ClearTrack(0);
            SmokeAnim.AnimationState.SetAnimation(0, "mao", true);
            SmokeAnim.gameObject.SetActive(false);
            if (!success)
            {
                if (OnClickReturn != null)
                {
                    OnClickReturn();
                }
                DialogBoxMgr.ShowBox("合成失败！请再接再厉", null, "是", "否");
            }
        };
        if (success)
        {
            SmokeAnim.color = Color.white;
        }
        else
        {
            SmokeAnim.color = Color.black;
            // On failure the clip is slowed to a tenth of its speed.
            _anim[_animName].speed = 0.1f;
        }
    }

    private int count;
    private int offset;
    private RoleInfo[] tarRoles;
    public void ChangeRoleImg()
    {
        count++;
        // The tint alternates with the count: 1 gives black, 2 gives white.
        roleFade.color = colors[count % colors.Length];
        // Example: count 1, offset 1 and 4 candidates show the candidate at index 2.
        Tools.LoadRoleSprite(RoleImg, tarRoles[(count + offset) % tarRoles.Length].ID);
        Tools.ClampImgScale(RoleImg, "x");
    }

    public void OnShow()
    {
        roleFade.color = Color.black;
        _fx_ShowWhelp2.SetActive(true);
        _canOffset = true;
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.CompoundSuccess);
        StartCoroutine(DelayReturn());
    }

    public void OnClickCompound()
    {
        // Ignored until DelayReturn has waited its three seconds after OnShow.
        if (!_canReturn) return;
        if (OnClickReturn != null)
        {
            _fx_ShowWhelp2.SetActive(false);
            OnClickReturn();
        }
    }

    public void ShowFadeBg()
    {
        // The material's current alpha is saved as the target before being zeroed.
        float alpha = Offset.color.a;
        int i = 1;
        Offset.color = new Color(1, 1, 1, 0);
        MonoSingleton<TimerMgr>.Instance.AddTimer(100, 5, () =>
        {
            // i is read before it is incremented, so with alpha 0.8 the five ticks set 0.16, 0.32,
            // 0.48, 0.64, then 0.8.
            Offset.color = new Color(1, 1, 1, alpha * i++ / 5);
        });
    }

    IEnumerator DelayReturn()
    {
        _canReturn = false;
        yield return new WaitForSeconds(3);
        _canReturn = true;
    }

    void Update()
    {
        // Repeat wraps time into [0, 1), so the offset slides from zero to OffsetVector each
        // second and then jumps back.
        if (_canOffset)
            Offset.mainTextureOffset = OffsetVector * Mathf.Repeat(Time.time, 1);
    }
}
