 /*
  * Plays a pooled "plug" Spine effect at a position. The skeleton is reinitialized, "boom_8" runs
  * once, and when it finishes the object is hidden and complete is called if given. When a
  * handleEvent delegate is given, it receives the skeleton's events.
  */
 using DG.Tweening;
using VelroVia;
using System;
using UnityEngine;

public class PlugTool:Singleton<PlugTool>
{
    private PlugTool()
    {

    }

    public void ShowPlug(Vector3 pos, Spine.AnimationState.TrackEntryEventDelegate handleEvent, Action complete)
    {
        Spine.Unity.SkeletonAnimation sa = MonoSingleton<PoolManager>.Instance.GetInstance<Spine.Unity.SkeletonAnimation>("plug");
        sa.transform.position = pos;
        sa.Initialize(true);
        sa.AnimationState.SetAnimation(0, "boom_8", false).Complete+=(entry =>
        {
            sa.gameObject.SetActive(false);
            if(complete != null)
            {
                complete();
            }
        });
        if(handleEvent != null)
        {
            sa.AnimationState.Event += handleEvent;
        }
    }
}
