/*
 * Holds the logic behind CompoundPanel2. It builds the sorted role-id list for the view, asks for
 * confirmation before a compound, and carries it out. A compound spends the coins first, then asks
 * CompoundMgr for a result. On success it replaces the two source roles with a new saved role with
 * random talents and bomb type, saves, and refreshes the view before the animation plays.
 */
using DG.Tweening;
using VelroVia;
using System;
using UnityEngine;
using System.Collections.Generic;

public class CompoundPanel2Controller : BaseViewController
{
    public CompoundPanel2 MyView
    {
        get { return View as CompoundPanel2; }
    }

    public void ShowAllRole()
    {
        // The roles are copied into a new list before sorting, and the order comes from
        // SaveRoleInfo's own comparison.
        List<SaveRoleInfo> saveRoles = new List<SaveRoleInfo>(InfoMgr.Instance.GetAllSaveRoles());
        saveRoles.Sort();

        List<int> rolesOnlyId = new List<int>();

        foreach (var role in saveRoles)
        {
            rolesOnlyId.Add(role.OnlyId);
        }

        MyView.UpdateGroupV(rolesOnlyId);
    }

    public void OnClickGoToFeed()
    {
        // Opens the feed UI and passes the view's ClosePanel as the UI manager's callback.
        MonoSingleton<UIMgr>.Instance.ShowUI("FeedC",MyView.ClosePanel);
    }

    string _CompoundMseeage = "是否花费<color=#c2582fFF>{0}</color>金币进行合成？";
    public void OnClickCompound(int spend, SaveRoleInfo role1, SaveRoleInfo role2)
    {
        // Sets the view's page to 0 before the confirm dialog opens. Only confirming with yes goes
        // on to Compound.
        MyView.OnClickCollider();
        DialogBoxMgr.ShowBox(string.Format(_CompoundMseeage, spend, role1.Level, role1.Nickname, role2.Level, role2.Nickname), (click) =>
        {
            if (click)
                Compound(spend, role1, role2);
        });
    }

    private void Compound(int spend,SaveRoleInfo role1,SaveRoleInfo role2)
    {
        // The coins are taken before the outcome is known, so a failed compound still costs spend.
        // When SpendMoney refuses, only a tip is shown.
        if (MoneyMgr.Instance.SpendMoney(spend))
        {
            RoleInfo outRole;
            SaveRoleInfo outSaveRole;
            if (Singleton<CompoundMgr>.Instance.Compound(role1, role2, out outRole))
            {
                InfoMgr.Instance.RemoveSaveRole(role1);
                InfoMgr.Instance.RemoveSaveRole(role2);

                SaveRoleToDbInfo sr = new SaveRoleToDbInfo()
                {
                    Nickname = outRole.Name,
                    RoleId = outRole.ID,
                    TalentDatas = Tools.SerializeTalent(TalentMgr.GetRandomTalents(outRole)),
                    BombId = (int)BombMgr.GetRandomType()
                };

                InfoMgr.Instance.AddSaveRole(sr, out outSaveRole);

                InfoMgr.Instance.Save();

                ShowAllRole();

                // The slots are cleared by name after 0.5 s rather than at once.
                MyView.Invoke("ClearShowImg", 0.5f);

                MyView.PlayCompoundAnim(role1.RoleId, role2.RoleId, outSaveRole.OnlyId);
            }
            else
            {
                MyView.PlayCompoundAnim(role1.RoleId, role2.RoleId, -1);
            }
        }
        else
        {
            TipUI.Instance.ShowTip("金币不足！", 2f);
        }
    }

    public void OnClickReturn()
    {
        MyView.ClosePanel();
    }
}
