/*
 * Static entry point for the role popup: ShowPanel stores the role id and opens the view unless
 * Showing is set, and Showing becomes true only when the view's show callback runs.
 */
using UnityEngine;
using VelroVia;

public class ShowRoleInfoPanelController : BaseViewController
{
	public static bool Showing = false;
	public static int ShowRoleID = 1;


	public ShowRoleInfoPanel MyView
	{
		get { return View as ShowRoleInfoPanel; }
	}

	

	public void OnClickClose()
	{
		MyView.ClosePanel();
	}

	public static bool ShowPanel(int roleId)
	{
		if (!Showing)
		{
			ShowRoleID=roleId;
			MonoSingleton<UIMgr>.Instance.ShowUI("ShowRoleInfo",()=>Showing=true);
		}
		return false;
	}

}
