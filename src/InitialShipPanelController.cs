/*
 * Holds the ship screen's actions: opening other views, quitting, and flying to the selected star.
 * A confirmed flight calls GoToStar, which sets waitForLoadMap and asks the loading panel to fade.
 * When the screen is covered, the loading panel sends Loading. The flag then makes this controller
 * switch to Main2, load the star and close its own panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;

public class InitialShipPanelController : BaseViewController
{
	/// <summary>
	/// QuickBattle fills the placeholders with current power, max power, the role's nickname and
	/// the star name.
	/// </summary>
	private string goToStarTip = "是否消耗一格({0}/{1})飞船能量让{2}飞往{3}";

	/// <summary>
	/// These are the events this controller subscribes to, and ReceiveEvent handles each of them.
	/// </summary>
	public override eEventType[] ListenEvts
	{
		get { return new eEventType[] { eEventType.GoToStar, eEventType.Loading, eEventType.UpdateShowNote }; }
	}

	public InitialShipPanel MyView
	{
		get { return View as InitialShipPanel; }
	}

	/// <summary>
	/// 点击房间界面
	/// </summary>
	public void OnClickRoomBtn(string viewKey)
	{
		// The callback closes this panel only after the requested view has been shown.
		UIMgr.Instance.ShowUI(viewKey, () =>
		{
			MyView.ClosePanel();
		});
	}

	/// <summary>
	/// 退出游戏
	/// </summary>
	public void OnClickQuitBtn()
	{
		DialogBoxMgr.ShowBox("是否退出游戏？", (click) =>
		{
			if (click)
			{
				//保存数据
				InfoMgr.Instance.Save();
				Debug.Log("Quit");
				Application.Quit();
			}
		}, "是", "否");
	}

	/// <summary>
	/// 快速战斗
	/// </summary>
	public void QuickBattle()
	{
		// The checks run in this order and stop at the first failure: star unlocked, a role
		// chosen, network connected, at least one unit of power.
		if (!InfoMgr.Instance.UnlockStars.Contains((int)InfoMgr.Instance.LastSelectStar))
		{
			TipUI.Instance.ShowTip("目前该星球尚未解锁！", 2f);
			return;
		}

		if (InfoMgr.Instance.InBattle < 0)
		{
			DialogBoxMgr.ShowBox("最少需要选择一只幼崽前往出战\n（请点击飞船选择幼崽去出战）",null, "是", "否");
			return;
		}

		if (!NetTime.Instance.Connecting)
		{
			TipUI.Instance.ShowTip("无法连接到网络！请检查网络后再出战！", 2f);
			return;
		}

		if (EnergySystemMgr.Instance.CurrentPower < 1)
		{
			TipUI.Instance.ShowTip("当前飞船能量不足一格！", 2f);
			return;
		}

		DialogBoxMgr.ShowBox(string.Format(goToStarTip, EnergySystemMgr.Instance.CurrentPower, EnergySystemMgr.Instance.MaxPower,
			InfoMgr.Instance.GetSaveRoleFromOnlyId(InfoMgr.Instance.InBattle).Nickname, InfoMgr.Instance.GetStarInfo(InfoMgr.Instance.LastSelectStar).StarName),
			(click) =>
		{
			// Consume runs only after the player confirms, and the flight starts only if it
			// reports success.
			if (click && EnergySystemMgr.Instance.Consume())
			{
				GoToStar();
			}
		}, "是", "否");
	}

	/// <summary>
	/// True from GoToStar until the next Loading event.
	/// </summary>
	private bool waitForLoadMap;

	private void GoToStar()
	{
		waitForLoadMap = true;
		EventMgr.Instance.DispatchEvent(eEventType.LoadingFadeInAOut);
	}
	public override void ReceiveEvent(eEventType evt, params string[] parms)
	{
		switch (evt)
		{
			case eEventType.GoToStar:
				// The difficulty is appended to the analytics event name, then the event follows
				// the same path as a confirmed QuickBattle.
				Umeng.Analytics.Event("event_Enter" + StarMgr.Instance.Difficulty);
				GoToStar();
				break;
			case eEventType.Loading:
				// The flag makes this controller ignore Loading events from fades it did not
				// request.
				if (waitForLoadMap)
				{
					waitForLoadMap = false;
					// Main2 is shown first and loads the star in its callback, while this panel's
					// close is requested straight after.
					UIMgr.Instance.ShowUI("Main2", () =>
					{
						StarMgr.Instance.LoadStar(InfoMgr.Instance.LastSelectStar);
					});

					UIMgr.Instance.CloseUI("InitialShip");
				}
				break;
			case eEventType.UpdateShowNote:
				MyView.UpdateNewRoleImg();
				break;
		}
	}
}
