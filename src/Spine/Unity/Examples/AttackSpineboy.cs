/*
 * Each Space press takes 10 from a health of 100, updates the label and gauge, and plays a hit or
 * death animation on track 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity.Examples
{
    public class AttackSpineboy : MonoBehaviour
    {
        public SkeletonAnimation spineboy;
        public SpineGauge gauge;
        public Text healthText;
        const int maxHealth = 100;
        int currentHealth = maxHealth;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                currentHealth -= 10;
                healthText.text = currentHealth.ToString() + "/" + maxHealth;
                if (currentHealth > 0)
                {
                    spineboy.AnimationState.SetAnimation(0, "hit", false);
                    // Idle is queued to loop once hit finishes.
                    spineboy.AnimationState.AddAnimation(0, "idle", true, 0f);
                    gauge.fillPercent = (float)currentHealth / maxHealth;
                }
                else if (currentHealth >= 0)
                {
                    // This branch is reached only when health is exactly 0, on the tenth press.
                    // Later presses go negative and only update the text.
                    gauge.fillPercent = 0;
                    TrackEntry trackE = spineboy.AnimationState.SetAnimation(0, "death", false);
                    // An infinite TrackEnd keeps the death entry from ending.
                    trackE.TrackEnd = float.PositiveInfinity;
                }
            }
        }
    }
}
