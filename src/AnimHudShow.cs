/*
 * Plays a looping Spine animation on a SkeletonGraphic that follows a target transform for a set
 * time and then destroys its own GameObject. Show picks the asset and animation from animName,
 * hides the graphic and starts the Showing coroutine. That coroutine reveals the graphic after the
 * frame ends, then moves it to the target plus OffsetY each frame until the time runs out or the
 * target is gone.
 */
using VelroVia;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class AnimHudShow : MonoBehaviour
{
    private SkeletonGraphic Anim;

    public Vector3 OffsetY = Vector3.zero;

    public void Show(Transform tf, string animName, float time = 2)
    {
        Anim = GetComponent<SkeletonGraphic>();
        // Stays invisible until Showing applies tarColor at the end of the frame.
        Anim.color = Color.clear;
        string path = string.Empty;
        string animState = string.Empty;
        Color tarColor = Color.white;
        // Any other name leaves path and animState empty and tarColor white.
        switch (animName)
        {
            case "SlowDown":
                path = "Buff_1";
                animState = "jiansu";
                tarColor = new Color(1, 1, 1, 0.5f);
                break;
            case "Recover":
                path = "Buff_1";
                animState = "huixue";
                tarColor = new Color(1, 1, 1, 0.5f);
                break;
        }

        Tools.LoadAssetFormInfo(Anim, path, "default");
        Anim.AnimationState.SetAnimation(0, animState, true);
        StartCoroutine(Showing(tf, time, tarColor));
    }
    private IEnumerator Showing(Transform tf, float time, Color tar)
    {
        yield return new WaitForEndOfFrame();
        Anim.color = tar;

        while (true)
        {
            // Unity's bool check is also false for a destroyed target, so the effect removes
            // itself along with its target.
            if (!tf)
            {
                Destroy(gameObject);
                yield break;
            }
            time -= Time.deltaTime;
            transform.position = tf.position + OffsetY;
            // For example, time 2 at 60 fps ends after about 120 frames.
            if (time <= 0)
            {
                Destroy(gameObject);
                yield break;
            }
            yield return null;
        }
    }
}
