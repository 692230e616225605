/*
 * Builds every catalogue entry for IllustrationsPanel in one pass and keeps them in three arrays
 * that the panel pages through. Roles come from the illustration list, and talents and bombs from
 * their managers' type lists. Once all entries exist, the panel's tab buttons are made and the
 * first tab is opened.
 */
using BehaviorDesigner.Runtime.Tasks;
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

public class IllustrationsPanelController : BaseViewController
{
    public IllustrationsRole[] Roles;
    public IllustrationsInfo1[] Talents;
    public IllustrationsInfo1[] Bombs;

    public IllustrationsPanel MyView { get { return View as IllustrationsPanel; } }

    public void OnClickReturn()
    {
        MyView.ClosePanel();
    }

    public void LoadAll()
    {
        Roles = new IllustrationsRole[InfoMgr.Instance.IllustrationsList.Count];
        for (int i = 0; i < Roles.Length; i++)
        {
            Roles[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<IllustrationsRole>("IllustrationsRole");
            Roles[i].transform.SetParent(MyView.RoleGroup.transform, false);
            Roles[i].InitRole(InfoMgr.Instance.IllustrationsList[i]);
            Roles[i].Register(MyView.Scroll);
        }

        Talents = new IllustrationsInfo1[TalentMgr.Types.Count];
        TalentType type = TalentType.ExplodeRange;
        for (int i = 0; i < Talents.Length; i++)
        {
            type = TalentMgr.Types[i];
            Talents[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<IllustrationsInfo1>("IllustrationsInfo1");
            Talents[i].transform.SetParent(MyView.ShowInfoGroup.transform, false);
            TalentInfo info = TalentMgr.GetTalentInfo(type);
            // The description lists each level's ability in colour. For example, MaxLv 2 gives the
            // header and two spaces, then a "1级：" and a "2级：" entry, each followed by "，".
            string describe = info.HeadStr_T + "  ";
            for (int j = 1; j <= info.MaxLv; j++)
            {
                describe += $"{j}级：<color=#EABC26FF>{info.GetAblityFromLv(j)}</color>，";
            }
            Talents[i].Init(Tools.LoadTalentSprite(type), info.Name_T + "：" + info.Introduce_T, describe);
        }

        Bombs = new IllustrationsInfo1[BombMgr.Types.Length];
        BombType bombType = BombType.ElasticBomb;
        for (int i = 0; i < Bombs.Length; i++)
        {
            bombType = BombMgr.Types[i];
            Bombs[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<IllustrationsInfo1>("IllustrationsInfo1");
            Bombs[i].transform.SetParent(MyView.ShowInfoGroup.transform, false);
            BombInfo info = BombMgr.GetBombInfo(bombType);
            // Bombs get no level description.
            Bombs[i].Init(Tools.LoadBombSprite(bombType), info.Name_B + "：" + info.Introduce_B, string.Empty);
        }

        // Tabs are built only after all three arrays are filled, because opening a tab reads them.
        MyView.LoadTags();
        MyView.OnClickTagBtn(0);
    }
}
