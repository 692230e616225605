/*
 * Moves a camera smoothly toward a target transform on each physics step and keeps its own z. It
 * can clamp x and y into a lock rectangle and add a short random shake. The orthographic size is
 * applied, and HUDMgr told to update, at start and on inspector edits. LookAtTargetInTime swaps
 * the target for a duration through TimerMgr and then restores the earlier one; the position
 * overload wraps the point in a temporary GameObject and destroys it afterwards.
 */
using System;
using UnityEngine;
/// <summary>
/// 在2D场景中使用的摄像头跟随脚本
/// </summary>
public class CameraFollow : VelroVia.MonoSingleton<CameraFollow>
{
    /// <summary>
    /// 跟随摄像机的位置偏移量（用于微调摄像机位置）
    /// </summary>
    public Vector3 Offset = new Vector3(0, 2, 0);

    public static Camera UICamera
    {
        get
        {
            // On first access, finds the object named "UICamera" and caches its Camera component.
            return _uiCamera ?? (_uiCamera = GameObject.Find("UICamera").GetComponent<Camera>());
        }
    }
    private static Camera _uiCamera;
    /// <summary>
    /// 摄像机跟随速度，值越大跟随越快
    /// </summary>
    public float FollowSpeed = 5f;

    [Range(4, 15)]
    public float OrthographicSize = 10.0f;

    /// <summary>
    /// 是否进行固定边界（相当于锁定摄像机，有时候在如果场景比较大而摄像机的视角比较小时，出现在左下角或者右上角的时候需要这样做）
    /// </summary>
    public bool PosLock;

    /// <summary>
    /// 起始固定边界
    /// </summary>
    public Vector2 StartLock = Vector2.zero;

    /// <summary>
    /// 终点固定边界
    /// </summary>
    public Vector2 EndLock = Vector2.zero;

    public Transform Target { get; private set;}

    Camera _camera;

    private Vector3 TempPos = Vector3.zero;
    public Camera MainCamera
    {
        get
        {
            if (!_camera)
            {
                _camera = GetComponent<Camera>();
            }
            return _camera;
        }
    }

    /// <summary>
    /// Runs in the editor when inspector values change, so the Range slider takes effect at once.
    /// </summary>
    public void OnValidate()
    {
        MainCamera.orthographicSize = OrthographicSize;
        if (VelroVia.MonoSingleton<HUDMgr>.Instance != null)
            VelroVia.MonoSingleton<HUDMgr>.Instance.UpdateCameraSize();
    }

    public void Start()
    {
        if (PosLock)
        {
            // A lock with either corner at the origin disables the component. FixedUpdate then
            // stops following, though the rest of Start still runs.
            if (StartLock == Vector2.zero || EndLock == Vector2.zero)
            {
                enabled = false;
            }
        }
        MainCamera.orthographicSize = OrthographicSize;
        VelroVia.MonoSingleton<HUDMgr>.Instance.UpdateCameraSize();
    }

	/// <summary>
	/// 设置摄像机跟随对象
	/// </summary>
	/// <param name="tar"></param>
	public void SetTarget(Transform tar)
    {
        Target = tar;
        // Snaps at once, with z set 10 below the target's z plus Offset; FixedUpdate keeps that z
        // afterwards.
        transform.position = tar.position + Offset + new Vector3(0, 0, -10);
    }

    private void FixedUpdate()
    {
        if (Target != null)
        {
            TempPos = transform.position;
            // The lerp fraction is fixedDeltaTime times FollowSpeed. At 0.02 s and 5, each step
            // covers 10% of the remaining gap.
            TempPos = Vector3.Lerp(TempPos, Target.position + Offset, Time.fixedDeltaTime * FollowSpeed);
            TempPos.z = transform.position.z;
            if (PosLock)
            {
                // Mathf.Clamp expects StartLock to be at most EndLock on each axis, which
                // SetLockPos ensures.
                TempPos.x = Mathf.Clamp(TempPos.x, StartLock.x, EndLock.x);
                TempPos.y = Mathf.Clamp(TempPos.y, StartLock.y, EndLock.y);
            }

            if (shakeTime > 0)
            {
                shakeTime -= Time.fixedDeltaTime;
                // Adds up to 0.3 on each axis per step. The next step lerps from this shaken
                // position, so part of the jitter carries over.
                TempPos += new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f));
            }
            transform.position = TempPos;
        }
    }
    /// <summary>
    /// Starts at 1, so following begins with about a second of shake. The countdown only runs while
    /// a target is set.
    /// </summary>
    float shakeTime = 1;
    public void Shake()
    {
        shakeTime = 0.4f;
    }
    /// <summary>
    /// 改变摄像机的固定坐标
    /// </summary>
    /// <param name="sPos"></param>
    /// <param name="ePos"></param>
    public void SetLockPos(Vector2 sPos, Vector2 ePos)
    {
        PosLock = true;
        Vector2 maxPos = Vector2.zero;
        Vector2 minPos = Vector2.zero;
        // Sorts each axis into min and max so the corners can come in any order. For example,
        // (10,0) and (2,5) give StartLock (2,0) and EndLock (10,5).
        if (sPos.x > ePos.x)
        {
            maxPos.x = sPos.x;
            minPos.x = ePos.x;
        }
        else
        {
            minPos.x = sPos.x;
            maxPos.x = ePos.x;
        }
        if (sPos.y> ePos.y)
        {
            maxPos.y = sPos.y;
            minPos.y = ePos.y;
        }
        else
        {
            minPos.y = sPos.y;
            maxPos.y = ePos.y;
        }
        StartLock = minPos;
        EndLock = maxPos;
    }
    public void LookAtTargetInTime(Transform tar, float duration, Action callback = null)
    {
        Transform lastTar = Target;
        Target = tar;
        // The duration becomes whole milliseconds, truncated. The target current at call time is
        // captured and put back when the timer fires, whatever Target is by then.
        VelroVia.MonoSingleton<VelroVia.TimerMgr>.Instance.AddTimer((int)(duration * 1000), 1, () =>
        {
            Target = lastTar;
            if (callback != null)
                callback();
        }, false, true);
    }
    public void LookAtTargetInTime(Vector3 pos, float duration, Action callback = null)
    {
        // The temporary object lives until the callback has run and is then destroyed.
        GameObject go = new GameObject("tempPos");
        go.transform.position = pos;
        LookAtTargetInTime(go.transform, duration, () =>
        {
            if (callback != null)
                callback();
            GameObject.Destroy(go);
        });
    }
}
