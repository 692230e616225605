/*
 * Base display card that fills its image and its name, level, HP and attack texts from a saved
 * role record, and keeps the record's two IDs for later lookups.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 掉落界面 所有角色
/// </summary>
public class BaseRole2 : MonoBehaviour
{
    public Image RoleImg;
    public Text NameText;
    public Text LevelText;
    public Text HpText;
    public Text AtkText;
    [HideInInspector]
    public int RoleID;
    /// <summary>
    /// 拥有的全局id-
    /// </summary>
    [HideInInspector]
    public int OnlyID;

    public virtual void InitRole(SaveRoleInfo role)
    {
        Tools.LoadRoleSprite(RoleImg, role.RoleId,true);
        Tools.ClampImgSize(RoleImg, "y");
        NameText.text = role.Nickname;
        LevelText.text = role.Level.ToString();
        HpText.text = role.HP.ToString();
        AtkText.text = role.ATK.ToString();
        // RoleID picks the sprite; OnlyID is the value the showcase checks in CompoundRole and
        // SelectBattleRole compare against.
        RoleID = role.RoleId;
        OnlyID = role.OnlyId;
    }
}
