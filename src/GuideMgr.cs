/*
 * Tracks which tutorial step the player has reached and stores it locally under "GuidePart". It
 * also turns gameplay events into requests to show the matching tutorial page. SceneUp restores or
 * starts the progress, subscribes to events for the current and later steps, and opens the "Guide"
 * UI. GuidePanelController registers itself here when its view is set, and ReceiveEvent forwards
 * to it. A PartOver event advances the step and saves it.
 */
using VelroVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuideMgr : Singleton<GuideMgr>, IEventListner
{
    private GuidePanelController _controller;
    private GuideMgr() { }
    public GuidePass CurPart { get; private set; }
    public bool Over { get; private set; }

    public void SceneUp()
    {
        // The key is checked through PlayerPrefs but read and written through SaveMgr, so on first
        // run the Start step is saved at once.
        if (PlayerPrefs.HasKey("GuidePart"))
        {
            CurPart = (GuidePass)SaveMgr.GetIntFromLocal("GuidePart");
        }
        else
        {
            CurPart = GuidePass.Start;
            SaveMgr.SaveInt2Local("GuidePart", (int)CurPart);
        }
        // When progress has reached Over, nothing is subscribed and the guide UI is not opened.
        Over = CurPart == GuidePass.Over;

        if (!Over)
        {
            // PartOver goes in first, and step events are added only from the current step onward,
            // so finished steps do not retrigger. Example: a saved BeInjured (2) loops over 2..5
            // and adds BeInjured, AwareRole and CompoundSuccess, while Over adds nothing.
            List<eEventType> evts = new List<eEventType>();
            evts.Add(eEventType.PartOver);
            for (int i = (int)CurPart; i <= (int)GuidePass.Over; i++)
            {
                switch ((GuidePass)i)
                {
                    case GuidePass.SeeEnemy:
                        evts.Add(eEventType.SeeEnemy);
                        break;
                    case GuidePass.BeInjured:
                        evts.Add(eEventType.BeInjured);
                        break;
                    case GuidePass.AwareRole:
                        evts.Add(eEventType.AwareRole);
                        break;
                    case GuidePass.CompoundSuccess:
                        evts.Add(eEventType.CompoundSuccess);
                        break;
                }
            }
            ListenEvts = evts.ToArray();
            MonoSingleton<EventMgr>.Instance.RegistEvent(this);
            // Start has no triggering event, so its page is shown directly once the Guide UI has
            // opened.
            MonoSingleton<UIMgr>.Instance.ShowUI("Guide", () =>
            {
                if (CurPart == GuidePass.Start)
                {
                    _controller.ShowPart(GuidePass.Start);
                }
            });
        }
    }

    public void RegisterController(GuidePanelController controller)
    {
        _controller = controller;
    }

    public void UnRegisterEvent()
    {
        MonoSingleton<EventMgr>.Instance.UnRegistEvent(this);
    }

    public eEventType[] ListenEvts { get; private set; }
    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            case eEventType.PartOver:
                // Moves to the next enum value and saves it, so the next launch resumes from the
                // following step.
                CurPart = CurPart + 1;
                _controller.ClosePart();
                SaveMgr.SaveInt2Local("GuidePart", (int)CurPart);
                break;
            case eEventType.SeeEnemy:
                // A step event shows a page only when it matches the current step and a controller
                // is registered. Events for later steps wait until progress reaches them.
                if (CurPart == GuidePass.SeeEnemy && _controller != null)
                {
                    _controller.ShowPart(CurPart);
                }
                break;
            case eEventType.BeInjured:
                if (CurPart == GuidePass.BeInjured && _controller != null)
                {
                    _controller.ShowPart(CurPart);
                }
                break;
            case eEventType.AwareRole:
                if (CurPart == GuidePass.AwareRole && _controller != null)
                {
                    _controller.ShowPart(CurPart);
                }
                break;
            case eEventType.CompoundSuccess:
                if (CurPart == GuidePass.CompoundSuccess && _controller != null)
                {
                    _controller.ShowPart(CurPart);
                }
                break;
            default:
                break;
        }
    }
}
