/*
 * Health bar placed under a shared parent that shows HP as a whole-number slider and the level.
 * Players also get a 0 to 1 charge slider with a bomb count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HpSliderUi : MonoBehaviour {
    public static Transform Parent;
    public static Color PlayerColor = Color.green;
    public static Color EnemyColor = Color.red;

    public Slider HpSlider;
    public Text LevelText;
    public Image HpImg;

    public Slider AccumulateSlider;
    public Text BulletText;

    public void InitSlider(bool isPlayer, int hpMax,int hpMin, int lv)
    {
        HpImg.color = isPlayer ? PlayerColor : EnemyColor;
        AccumulateSlider.gameObject.SetActive(isPlayer);

        HpSlider.wholeNumbers = true;
        HpSlider.maxValue = hpMax;
        HpSlider.minValue = hpMin;
        // The value is set after the range so it is not clamped to the old range; the bar starts
        // full.
        HpSlider.value = hpMax;

        LevelText.text = lv.ToString();

        if (isPlayer)
        {
            AccumulateSlider.maxValue = 1;
            AccumulateSlider.minValue = 0;
            AccumulateSlider.value = 1;
            AccumulateSlider.wholeNumbers = false;
        }

        // SetParent keeps the world position; UpdatePosition then moves the bar in world space.
        transform.SetParent(Parent);

        BulletText.text = string.Empty;
    }

    public void UpdatePosition(Vector3 pos)
    {
        transform.position = pos;
    }

    public void UpdateHpSlider(int hp)
    {
        HpSlider.value = hp;
    }

    public void UpdateAccumulateSlider(float chargeValue,int bombNum)
    {
        AccumulateSlider.value = chargeValue;
        // For example, a bombNum of 3 shows ×3.
        BulletText.text = "×" + bombNum;
    }
}
