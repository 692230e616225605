/*
 * Info row that sets an icon, clamps its size along y, and fills a text and a level label.
 */
using UnityEngine;
using UnityEngine.UI;
using VelroVia;

public class IllustrationsInfo1 : MonoBehaviour
{
    public Image IconImg;
    public Text StrText;
    public Text LvText;

    public void Init(Sprite sprite, string str,string lvText)
    {
        IconImg.sprite = sprite;
        Tools.ClampImgSize(IconImg, "y");
        StrText.text = str;
        LvText.text = lvText;
    }
}
