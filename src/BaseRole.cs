/*
 * Fills the battle role card: Awake finds the portrait and text children by fixed paths, and
 * InitRole writes a RoleInfo's name, HP, attack and level into them.
 */
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 进入战斗界面的左上角的 角色信息 ，玩家可以清晰的看到 战斗中的攻击，血量 ，防御力
/// </summary>
public class BaseRole : BaseUIItem
{
    protected Text NameText;
    protected Text HpText;
    protected Text AtkText;
    protected Text LevelText;
    void Awake() //谁用这个基础角色，需要手动查找打赌引用
    {
        Img = transform.FindChild<Image>("base/role");
        NameText = transform.FindChild<Text>("infos/levelAndName/name");
        HpText = transform.FindChild<Text>("infos/hp/Text");
        AtkText = transform.FindChild<Text>("infos/atk/Text (1)");
        LevelText = transform.FindChild<Text>("infos/levelAndName/level");
    }

    /// <summary>
    /// Needs Awake to have run first, or the Text fields are null; the portrait sprite name is the
    /// role ID plus .png.
    /// </summary>
    public virtual void InitRole(RoleInfo info)
    {
        LoadSprite("alt_role", info.ID + ".png");
        Img.ClampImgSize(); //图片适配
        NameText.text = info.Name;
        HpText.text = info.HP.ToString();
        AtkText.text = info.Attack.ToString();
        LevelText.text = info.Level.ToString();
    }
}
