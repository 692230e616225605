/*
 * Routes the return click back to the settings view's ClosePanel and, on UpdateShowNote events,
 * refreshes the view's note marker.
 */
using UnityEngine;
using VelroVia;

public class SettingPanelController : BaseViewController
{
	public SettingPanel MyView
	{
		get { return View as SettingPanel; }
	}

	public void OnClickReturn()
	{
		MyView.ClosePanel();
	}

	public override eEventType[] ListenEvts
	{
		get
		{
			return new eEventType[]
			{
				eEventType.UpdateShowNote
			};
		}
	}

	public override void ReceiveEvent(eEventType evt, params string[] parms)
	{
		switch (evt)
		{
			case eEventType.UpdateShowNote:
				MyView.UpdateShowNoteImg();
				break;
		}
	}
}
