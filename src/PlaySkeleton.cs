/*
 * Action that queues one animation on a skeleton track per run and can wait for it to finish.
 * OnStart resets the playing and over flags. The first update may clear the track, sets the time
 * scale and adds the animation; it hooks Complete when waiting and Event when forwarding events.
 * Later updates return Running until OnAnimComplete sets over.
 */
using Spine;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Daltetec/Skeleton动画")]
public class PlaySkeleton : Action
{
    public SharedSkeletonAnim Target;
    public int Track;
    public string AnimName;
    public bool Loop;
    public float Delay;
    public bool  CleraTrackInStart;
    
    [Tooltip("发送动画事件名称到行为树事件中去")]
    public bool SendEvent;
    [Tooltip("是否等待动画播放完毕才结束")]
    public bool WaitForComplete;
    [Tooltip("CleraTrackInEnd只有在勾选了WaitForComplete才起作用")]
    public bool CleraTrackInComplete;
    private bool playing;
    private bool over;
    private TrackEntry track;

    public float TimeScale = 1.0f;

    public override void OnStart()
    {
        playing = false;
        over = false;
    }

    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null)
        {
            return TaskStatus.Failure;
        }
        if (!playing)
        {
            if (CleraTrackInStart)
            {
                Target.Value.AnimationState.ClearTrack(Track);
            }
            Target.Value.timeScale = TimeScale;
            // AddAnimation queues the animation behind whatever the track is already playing.
            // Unless the track was cleared, it starts only after that animation, plus Delay.
            track =Target.Value.AnimationState.AddAnimation(Track, AnimName, Loop, Delay);
            if (WaitForComplete)
            {
                track.Complete += OnAnimComplete;
                over = false;
            }
            else
            {
                over = true;
            }

            if (SendEvent)
            {
                track.Event += TrackOnEvent;
            }
            playing = true;
        }
        
        // Without WaitForComplete, the task succeeds on its first update.
        if (WaitForComplete)
        {
            return over? TaskStatus.Success : TaskStatus.Running;
        }
        
        return TaskStatus.Success;
    }

    public override void OnEnd()
    {
        if (WaitForComplete && track != null)
        {
            // If the task ends before the animation finishes, the entry's completion is fired
            // here, so OnAnimComplete runs and may clear the track.
            if (!track.IsComplete)
                track.OnComplete();
        }
    }

    private void TrackOnEvent(TrackEntry trackEntry, Event data)
    {
        // Forwards the Spine event's name to the owning behavior tree as an event.
        Owner.SendEvent(data.data.name);
    }

    private void OnAnimComplete(TrackEntry trackEntry)
    {
        over = true;
        if (CleraTrackInComplete && WaitForComplete)
        {
            Target.Value.AnimationState.ClearTrack(Track);
        }
    }
}
