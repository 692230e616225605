/*
 * Gallery card for a role type. It shows the full card if the role's ID is in the unlock list, and
 * a black silhouette with a hidden name otherwise. It reuses the drag base but has no drop target
 * and no drag image. Tapping an unlocked card opens the role info panel and clears its note.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VelroVia;

public class IllustrationsRole : BaseDragRole
{
    public Image StarImg;//xingxing
    public Image[] Lvs;
    public GameObject Note;
    public bool IsUnlock { get; private set; }
    public RoleInfo Info;
    protected override int StayInTargetUI(Vector2 pos)
    {
        // Always -1, because this card has no drop slot.
        return -1;
    }

    protected override void UpdateDragImgPos(Vector2 screenPoint)
    {
    }

    public void InitRole(RoleInfo role)
    {
        RoleID = role.ID;
        Info = role;
        Tools.LoadRoleSprite(RoleImg, RoleID, true);
        Tools.ClampImgSize(RoleImg, "x");
        Tools.LoadStarSprite(StarImg, role.FromStar);
        Tools.ClampImgSize(StarImg, "y");
        Tools.LoadLvSprite(Lvs, role.Level);

        UpdateShow();
    }

    public void UpdateShow()
    {
        // Re-reads the unlock and warning lists on each call, so call it again after either list
        // changes.
        if (MonoSingleton<InfoMgr>.Instance.UnlockWhelps.Contains(RoleID))
        {
            RoleImg.color = Color.white;
            NameText.text = Info.Name;
            NameText.fontSize = 45;
            IsUnlock = true;
        }
        else
        {
            RoleImg.color = Color.black;
            NameText.text = "****";
            NameText.fontSize = 91;
            IsUnlock = false;
        }
        Note.SetActive(MonoSingleton<InfoMgr>.Instance.WarnningWhelps.Contains(RoleID));
    }

    public override RectTransform GetRoleImgRectTransform()
    {
        if (_roleImgRectTransform == null)
        {
            _roleImgRectTransform = GameTool.FindChild<RectTransform>(transform, "frame");
        }
        return _roleImgRectTransform;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        if (IsUnlock)
        {
            ShowRoleInfoPanelController.ShowPanel(RoleID);
            MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1);

            // Removing the ID, saving, and dispatching UpdateShowNote keep the stored list, this
            // card's note and any listeners in step.
            if (MonoSingleton<InfoMgr>.Instance.WarnningWhelps.Contains(RoleID))
            {
                MonoSingleton<InfoMgr>.Instance.WarnningWhelps.Remove(RoleID);
                MonoSingleton<InfoMgr>.Instance.Save();
                Note.SetActive(false);
                MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.UpdateShowNote);
            }
        }
    }
}
