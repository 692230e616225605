using UnityEngine;

/// <summary>
/// 地图中的传送点
/// </summary>
public class ExitPoint : MonoBehaviour
{
    /// <summary>
    /// 传送点的类型
    /// </summary>
    public ExitPointType Type;
    /// <summary>
    /// 传送的地图ID或关卡名
    /// 场景切换：传送点将传送到的场景名字
    /// 地图切换：传送到的关卡ID
    /// </summary>
    public string IDOrName = "1";
    /// <summary>
    /// 是一次性的传送点
    /// 触发后销毁对象
    /// </summary>
    public bool Once = false;

    /// <summary>
    /// Cleared after a player triggers it; a reusable point is re-armed 1 second after it is
    /// enabled again.
    /// </summary>
    private bool canTrigger = true;

    void Start()
    {
        GetComponent<Collider2D>().isTrigger = true;

        CancelInvoke("ActivateTrigger");
    }

    public void OnEnable()
    {
        if (!Once && !canTrigger)
        {
            Invoke("ActivateTrigger", 1f);
        }
    }

    private void ActivateTrigger()
    {
        canTrigger = true;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!canTrigger)
            return;
        string[] parms = new string[]{
            Type.ToString(),
            IDOrName
        };

        //玩家才触发
        // The Root layer, combined with a name check for "Player".
        if (collision.gameObject.layer == LayerMask.NameToLayer("Root") &&
            collision.name.Contains("Player"))
        {
            canTrigger = false;
            // RequireReceiver logs an error if no parent handles OnTriggerExitPoint.
            SendMessageUpwards("OnTriggerExitPoint", parms, SendMessageOptions.RequireReceiver);
        }
    }
}
