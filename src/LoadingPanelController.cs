/*
 * Starts the loading transition on either LoadingFadeOut or LoadingFadeInAOut, treating both the
 * same way.
 */
using UnityEngine;
using VelroVia;

public class LoadingPanelController : BaseViewController
{
	public override eEventType[] ListenEvts
	{
		get
		{
			return new[] { eEventType.LoadingFadeOut, eEventType.LoadingFadeInAOut};
		}
	}

	public LoadingPanel MyView
	{
		get
		{
			return View as LoadingPanel;
		}
	}

	public override void ReceiveEvent(eEventType evt, params string[] parms)
	{
		base.ReceiveEvent(evt, parms);
		switch (evt)
		{
			case eEventType.LoadingFadeInAOut:
				MyView.FadeColor.a = 0f;
				// The logo is reset to white because the fade-out tints it with FadeColor.
				MyView.Logo.color = Color.white;
				MyView.PlayFade(parms);
				break;
			case eEventType.LoadingFadeOut:
				MyView.FadeColor.a = 0f;
				MyView.Logo.color = Color.white;
				MyView.PlayFade(parms);
				break;
		}
	}
}
