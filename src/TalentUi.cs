/*
 * Shows one talent: an icon loaded by Tools.LoadTalentSprite and its level as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentUi : MonoBehaviour
{
    public Image Icon;
    public Text LvText;

    public void InitTalent(TalentData data)
    {
        Tools.LoadTalentSprite(Icon, data.Talents, true);
        LvText.text = data.Levels.ToString();
    }
}
