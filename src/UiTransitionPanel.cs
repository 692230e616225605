/*
 * Full-screen transition: TransitionImg starts at scale 16 and shrinks to about 2, the fade image
 * turns white for 0.15 s, then TransitionImg grows past 17 and the panel deactivates itself.
 * UiTransitionMgr.ChangeState fires the start, fade and end callbacks at those points, and clears
 * them at the end, so each Play's callbacks run once.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using VelroVia;

public class UiTransitionPanel : BaseView
{
	public Image TransitionFadeImg;
	public Image TransitionImg;

	public Image FadeImg;

	private Vector3 _scale = Vector3.one;

	public UiTransitionPanelController MyController { get; private set; }

	protected override BaseViewController CreateController()
	{
		MyController = new UiTransitionPanelController();
		return MyController;
	}

	public bool InTransition { get; private set; }

	public void PlayTransition()
	{
		// A new request restarts the sequence from the beginning instead of running two at once.
		StopAllCoroutines();
		StartCoroutine(TransitionColor());
	}

	IEnumerator TransitionColor()
	{
		InTransition = true;
		TransitionFadeImg.raycastTarget = true;
		_scale = Vector3.one*16;
		TransitionImg.transform.localScale = _scale;
		TransitionImg.color = Color.white;
		TransitionFadeImg.color = Color.clear;
		UiTransitionMgr.ChangeState(this, "TransitionStart");
		while (TransitionImg.transform.localScale.x > 2)
		{
			// At 70 units per second of unscaled time, the shrink from 16 to 2 takes about 0.2 s
			// whatever the time scale.
			_scale.x -= Time.unscaledDeltaTime*70f;
			_scale.y = _scale.x;
			if (_scale.x < 1f)
			{
				_scale = Vector3.one;
			}
			TransitionImg.transform.localScale = _scale;
			yield return null;
		}
		TransitionFadeImg.color = Color.white;
		// The fade callback runs only after the white cover has been drawn.
		yield return new WaitForEndOfFrame();
		UiTransitionMgr.ChangeState(this, "TransitionFade");
		yield return new WaitForSecondsRealtime(0.15f);
		TransitionFadeImg.color = Color.clear;
		while (TransitionImg.transform.localScale.x < 17f)
		{
			_scale.x += Time.unscaledDeltaTime*70f;
			_scale.y = _scale.x;
			TransitionImg.transform.localScale = _scale;
			yield return null;
		}
		TransitionImg.color = Color.clear;
		UiTransitionMgr.ChangeState(this, "TransitionEnd");
		UiTransitionMgr.ClearEvent(this);

		TransitionFadeImg.raycastTarget = false;
		InTransition = false;
		gameObject.SetActive(false);
	}

	public void ChangeFade(bool raycastTarget, Color color)
	{
		FadeImg.raycastTarget = raycastTarget;
		FadeImg.color = color;
	}
}
