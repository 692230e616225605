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
        // The 2D camera is orthographic: it sees orthographicSize above and below its centre, and
        // that times the screen's aspect to either side.
        float halfHeight = cam.orthographicSize;
        float halfWidth = halfHeight * Screen.width / Screen.height;
        Vector3 offset = transform.position - cam.transform.position;
        if (Mathf.Abs(offset.x) <= halfWidth && Mathf.Abs(offset.y) <= halfHeight)
        {
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.SeeEnemy);
            Destroy(this);
        }
    }
}
