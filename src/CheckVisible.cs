using VelroVia;
using UnityEngine;

/// <summary>
/// 检测敌人进入视野
/// Sits on an enemy's skeleton during the tutorial. While the tutorial waits at its SeeEnemy part,
/// the first frame the enemy is in the main camera's view raises SeeEnemy once; the component then
/// removes itself, as it does once that part is passed.
/// </summary>
public class CheckVisible : MonoBehaviour
{
    private void Update()
    {
        GuideMgr guide = Singleton<GuideMgr>.Instance;
        if (guide.Over || guide.CurPart > GuidePass.SeeEnemy)
        {
            Destroy(this);
            return;
        }
        // Earlier parts would ignore the event, so it waits until SeeEnemy is the current part.
        if (guide.CurPart != GuidePass.SeeEnemy)
        {
            return;
        }

        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        // Inside the view means a viewport point within 0..1 on both axes, in front of the camera.
        Vector3 view = cam.WorldToViewportPoint(transform.position);
        if (view.z > 0 && view.x >= 0 && view.x <= 1 && view.y >= 0 && view.y <= 1)
        {
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.SeeEnemy);
            Destroy(this);
        }
    }
}
