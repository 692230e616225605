/*
 * Star selector that scrubs the time of a legacy Animation clip named StarMove with joystick
 * input, one child per star. While the stick moves, the clip time is shifted directly and the
 * group fades out; on release AutoPlay runs the clip forward or back until StarMoveEvent is called
 * for a star, which stops the clip, fades the group in, starts that star's bob tween and tells
 * SelectStarPanel2. Init must run before the first Update, and UpdateStarImgColor decides which
 * stars show as locked.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using CnControls;
using VelroVia;

public class UIStarMoveEvent : MonoBehaviour
{
	public CanvasGroup Group;
	[HideInInspector]
	public UnityEngine.AnimationState ClipState;
	private SelectStarPanel2 selectStarPanel;
	private UnityEngine.Animation anim;
	private EventTrigger trigger;
	private AnimationEvent[] events;
	private Image[] starImg;
    private SkeletonGraphic[] lockSke;
    private Tweener[] starImgIdle;
	private int lastSelect;
    private bool[] isLock;
	private int tarAlpha = 1;
	private int intervalTime = 1;
	private bool lastMove;
	Color c_black = new Color(40 / 255f, 40 / 255f, 40 / 255f, 1);

	public void Init()
	{
		selectStarPanel = GetComponentInParent<SelectStarPanel2>();
		starImg = new Image[transform.childCount];
        lockSke = new SkeletonGraphic[transform.childCount];
        starImgIdle = new Tweener[transform.childCount];
        isLock = new bool[transform.childCount];
		for (int i = 0; i < starImg.Length; i++)
		{
			starImg[i] = transform.GetChild(i).FindChild<Image>("img");
            lockSke[i] = transform.GetChild(i).FindChild<SkeletonGraphic>("lock");
			Tools.LoadStarSprite(starImg[i], SelectStarPanel2.StarArrange[i]);
			// Each star gets a paused, endless yoyo tween that moves its local y to 15 and back
			// over one second; StarMoveEvent plays the selected one and StopStarIdleAnim pauses
			// them.
			starImgIdle[i] = starImg[i].transform.DOLocalMoveY(15, 1).Pause().SetLoops(-1, LoopType.Yoyo);
		}
		anim = GetComponent<UnityEngine.Animation>();
		ClipState = anim["StarMove"];
		events = ClipState.clip.events;
		// Milliseconds of clip per star, treating stars as evenly spaced: a 2 s clip with 5 stars
		// gives 2000 / 4 = 500. Needs at least two star children so the divisor is not zero.
		intervalTime = Mathf.RoundToInt(ClipState.length * 1000) / (transform.childCount - 1);
	}

	public void UpdateStarImgColor()
	{
		for (int i = 0; i < starImg.Length; i++)
		{
            if (MonoSingleton<InfoMgr>.Instance.UnlockStars.Contains((int)SelectStarPanel2.StarArrange[i]))
            {
                lockSke[i].gameObject.SetActive(false);
                isLock[i] = false;
            }
            else
            {
                lockSke[i].gameObject.SetActive(true);
                isLock[i] = true;
            }
			// Every star starts dark; Update later brightens only the selected star, and only when
			// it is unlocked.
			starImg[i].color = c_black;
		}
	}
	
    public void PlayUnlockAnim(int index,System.Action callback)
    {
        // The callback and the scale shake run when the lock animation completes, not when it
        // starts.
        lockSke[index].AnimationState.SetAnimation(0, "animation", false).Complete += (entry) => {
            if (callback != null)
            {
                callback();
                
            }
            starImg[index].transform.DOShakeScale(.5f,.5f,10,90);
        };
    }

	private void AutoPlay()
	{
		// Heads for the nearer star: with a 500 ms interval, 1300 ms leaves 300 > 250 so the clip
		// plays forward toward 1500, while 1200 ms leaves 200 so it plays back toward 1000.
		if (Mathf.RoundToInt(ClipState.time * 1000) % intervalTime > intervalTime / 2)
			PlayUp();
		else
			PlayDown();
	}

	public void StarMoveEvent(int index)
	{
		ClipState.speed = 0;
		tarAlpha = 1;
		starImgIdle[index].Play();
		lastSelect = index;
		selectStarPanel.OnSwitchStar(index);
	}

	private void Update()
	{
		MoveStar(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
		// Fading out while moving and fading in after a selection both close a fraction of the gap
		// each frame; once alpha passes 0.1 or 0.9, the last branch snaps it to the target.
		if (tarAlpha == 0 && Group.alpha >= .1f)
		{
			Group.alpha = Mathf.Lerp(Group.alpha, tarAlpha, Time.deltaTime * 10);
			starImg[lastSelect].color = Color.Lerp(starImg[lastSelect].color, c_black, Time.deltaTime * 10);
		}
		else if (tarAlpha == 1 && Group.alpha <= .9f)
		{
			Group.alpha = Mathf.Lerp(Group.alpha, tarAlpha, Time.deltaTime * 5);
            if (!isLock[lastSelect])
            {
                starImg[lastSelect].color = Color.Lerp(starImg[lastSelect].color, Color.white, Time.deltaTime * 10);
            }
		}
		else
		{
			Group.alpha = tarAlpha;
			// Clicks reach the stars only while the group is shown.
			Group.blocksRaycasts = tarAlpha == 0 ? false : true;
            if (tarAlpha == 1 && !isLock[lastSelect])
            {
                starImg[lastSelect].color = Color.white;
            }
            else
            {
                starImg[lastSelect].color = c_black;
            }

		}
	}

	public void MoveStar(float x, float y)
	{
        // Dead zone: |x|+|y| ≤ 0.1 counts as no input. On the first such frame after moving,
        // AutoPlay snaps to a star.
        if (Mathf.Abs(x) + Mathf.Abs(y) <= .1f)
        {
            if (lastMove)
            {
                AutoPlay();
                lastMove = false;
            }
            return;
        }
        // Pauses the bobbing tweens once, on the first frame of new input.
        if (!lastMove)
        {
            StopStarIdleAnim();
        }
		tarAlpha = 0;
		lastMove = true;
		// Pushing up or right moves the clip backward, vertical input twice as fast as horizontal:
		// full up held for one second subtracts 0.08 s.
		ClipState.time += y * -0.08f * Time.deltaTime;
		ClipState.time += x * -0.04f * Time.deltaTime;
		ClipState.time = Mathf.Clamp(ClipState.time, 0, ClipState.length);
	}

	void StopStarIdleAnim()
	{
		foreach (var tween in starImgIdle)
		{
			if (tween.IsPlaying())
				tween.Pause();
		}
	}

	public void SetStartStar(int index)
	{
		// Nudging 0.1 s off the event time puts the clip beside the star, so AutoPlay plays it
		// back across that event; the last star is nudged backward because no clip time lies after
		// it.
		ClipState.time = events[index].time;
		if (index == events.Length - 1)
		{
			ClipState.time -= .1f;
		}
		else
		{
			ClipState.time += .1f;
		}
		StopStarIdleAnim();
		AutoPlay();
	}

	void PlayUp()
	{
		// At the clip's end, playing forward cannot reach another star, so the last star is
		// selected directly; PlayDown does the same for the first star at time zero.
		if (ClipState.time >= ClipState.length - 0.01f)
		{
			StarMoveEvent(transform.childCount - 1);
			return;
		}
		ClipState.speed = 1;
		if (!anim.isPlaying)
			anim.Play();
		tarAlpha = 0;
	}

	void PlayDown()
	{
		if (ClipState.time <= 0.01f)
		{
			StarMoveEvent(0);
			return;
		}
		ClipState.speed = -1;
		if (!anim.isPlaying)
			anim.Play();
		tarAlpha = 0;
	}


}
