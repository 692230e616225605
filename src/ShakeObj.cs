/*
 * Shakes a transform's scale with at most one tween per transform, tracked in Tf4Tweeners.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public static class ShakeObj
{
    static public Dictionary<Transform, Tweener> Tf4Tweeners = new Dictionary<Transform, Tweener>();
    public static void PlayShake(this Transform tf)
    {
        if (Tf4Tweeners.ContainsKey(tf))
        {
            // A repeat call rewinds the running shake instead of starting another; completion
            // removes the entry.
            Tf4Tweeners[tf].fullPosition = 0;
        }
        else
        {
            Tf4Tweeners.Add(tf, tf.DOShakeScale(0.8f, 0.15f, 10, 90).OnComplete(() =>
            {
                Tf4Tweeners.Remove(tf);

            }));
        }
    }
}
