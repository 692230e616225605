/*
 * Static hub for screen transitions: the transition controller registers itself when it receives
 * its view, Play adds callbacks to three static events and starts the panel, and the panel fires
 * and then clears them. Callbacks added by several Play calls before the end all run in that same
 * transition.
 */
using VelroVia;
using UnityEngine;

public static class UiTransitionMgr
{
	private static UiTransitionPanelController controller = null;

	public static event System.Action TransitionStart;
	public static event System.Action TransitionFade;
	public static event System.Action TransitionEnd;

	public static void RegisterController(UiTransitionPanelController controller)
	{
		UiTransitionMgr.controller = controller;
	}

	public static void UnRegisterController()
	{
		controller = null;
	}


	public static void Play()
	{
		if (controller != null)
		{
			controller.PlayTransition();
		}
		else
		{
			// Without a registered controller, the queued callbacks are cleared without running.
			ClearEvent(null);
		}
	}

	public static void Play(System.Action transitionFade, System.Action transitionStart = null, System.Action transitionEnd = null)
	{
		// Adding a null delegate leaves an event unchanged, so omitted callbacks add nothing.
		TransitionFade += transitionFade;
		TransitionStart += transitionStart;
		TransitionEnd += transitionEnd;
		Play();
	}

	/// <summary>
	/// The panel argument is not used, which is why a null panel is accepted.
	/// </summary>
	public static void ClearEvent(this UiTransitionPanel panel)
	{
		TransitionStart = null;
		TransitionFade = null;
		TransitionEnd = null;
	}

	public static void ChangeState(this UiTransitionPanel panel, string state)
	{
		switch (state)
		{
			case "TransitionStart":
				if (TransitionStart != null)
				{
					TransitionStart();
				}
				break;
			case "TransitionFade":
				if (TransitionFade != null)
				{
					TransitionFade();
				}
				break;
			case "TransitionEnd":
				if (TransitionEnd != null)
				{
					TransitionEnd();
				}
				break;
		}
	}

	public static void ShowFade()
	{
		// Shows an invisible fade image that blocks input; CloseFade lets input through again.
		// Both need a registered controller.
		controller.ChangeFade(true, Color.clear);
	}

	public static void CloseFade()
	{
		controller.ChangeFade(false, Color.clear);
	}
}

public class UiTransitionPanelController : BaseViewController
{
	public UiTransitionPanel MyView
	{
		get { return View as UiTransitionPanel; }
	}

	public override void SetView(BaseView view)
	{
		base.SetView(view);
		UiTransitionMgr.RegisterController(this);
	}

	public void PlayTransition()
	{
		// The view is activated first because a coroutine cannot start on an inactive object; the
		// panel deactivates itself when the sequence ends.
		MyView.gameObject.SetActive(true);
		MyView.PlayTransition();
	}

	public void ChangeFade(bool raycastTarget, Color color)
	{
		MyView.ChangeFade(raycastTarget, color);
	}
}
