/*
 * Fills a save-slot role panel from a SaveRoleInfo: the portrait is loaded and fitted to its
 * height, and the level and nickname become text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 玩家信息界面，包含玩家的，昵称，关卡进度，糖果数量
/// </summary>
public class AccountRole : MonoBehaviour
{
    public Image RoleImg;
    public Text Level;
    public Text Name;

    public void InitRole(SaveRoleInfo role)
    {
        RoleImg.LoadRoleSprite(role.RoleId);                        //根据存档的历史记录设置
        RoleImg.ClampImgSize();
        Level.text = role.Level.ToString();
        Name.text = role.Nickname;
    }
}
