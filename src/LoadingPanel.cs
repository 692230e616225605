/*
 * Plays a full-screen loading transition. The Fade image's alpha climbs to 1, and Loading is sent
 * while the screen is covered. After a pause the Logo grows, then the logo and fade fade out
 * together. The transition ends with LoadingEnd and the panel switching itself off. While IsFade
 * is set, Update spins the logo.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;

public class LoadingPanel : BaseView
{
	public Image Fade, Logo;

	[HideInInspector]
	public Color FadeColor = Color.white;

	public bool IsFade { get; set; }

	protected override BaseViewController CreateController()
	{
		// The image's color is kept so that Fading changes only the alpha.
		FadeColor = Fade.color;
		return new LoadingPanelController();
	}

	protected override void Update()
	{
		base.Update();
		if (IsFade)
		{
			// The logo turns 360 degrees per unscaled second, so it keeps spinning while
			// Time.timeScale is 0.
			Logo.rectTransform.Rotate(Vector3.forward, 360 * Time.unscaledDeltaTime);
		}
	}

	public void PlayFade(params string[] parms)
	{
		this.gameObject.SetActive(true);
		StartCoroutine(Fading(parms));
	}

	private IEnumerator Fading(params string[] parms)
	{
		float scale = 1;
		Logo.transform.localScale = Vector3.one;
		IsFade = true;
		FadeColor.a = Fade.color.a;
		EventMgr.Instance.DispatchEvent(eEventType.LoadingStart, parms);

		// Alpha rises by unscaled seconds, so starting from 0 it takes about 0.9 s to pass 0.9.
		while (FadeColor.a <= 0.9f)
		{
			FadeColor.a += Time.unscaledDeltaTime;
			Fade.color = FadeColor;
			yield return null;
		}

		FadeColor.a = 1;
		Fade.color = FadeColor;
		// Listeners swap views here, while the screen is fully covered.
		EventMgr.Instance.DispatchEvent(eEventType.Loading, parms);

		yield return new WaitForSecondsRealtime(2);

		// Scale grows by 80 per unscaled second, so going from 1 to 20 takes about 0.24 s.
		while (scale < 20)
		{
			Logo.transform.localScale = Vector3.one * scale;
			scale += Time.unscaledDeltaTime * 80;
			yield return null;
		}
		yield return new WaitForSecondsRealtime(0.3f);

		while (FadeColor.a >= 0.1f)
		{
			FadeColor.a -= Time.unscaledDeltaTime * 3;
			// The logo takes FadeColor, tint included. From alpha 1 at 3 per second, it drops
			// below 0.1 in about 0.3 s.
			Logo.color = FadeColor;
			Fade.color = FadeColor;
			yield return null;
		}
		EventMgr.Instance.DispatchEvent(eEventType.LoadingEnd, parms);
		FadeColor.a = 0;
		Fade.color = FadeColor;
		IsFade = false;
		this.gameObject.SetActive(false);
	}
}
