/*
 * Behavior tree action that walks its owner toward a target transform along waypoints from
 * FindPathMgr. Each update queues a path request from the owner to the target. SetList stores the
 * path it gets back, and Move steps toward the first waypoint, dropping waypoints as they are
 * reached. The task fails on a null target, succeeds within ArriveDistance and runs otherwise.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using VelroVia;
using UnityEngine;


[TaskCategory("Daltetec/移动")]
public class FindPathMove : Action {
	public SharedTransform Target;  //移动目标
	public SharedFloat MoveSpeed;  //移动速度
	public float ArriveDistance = 0.1f;  //到达目标距离

	List<Vector3> Path = new List<Vector3>();
	
	private float _checkDis = 1;
	private Vector3 ignoreZ =Vector3.zero;
	private Vector3 tarPos=Vector3.zero;
	private float _scaleX = 1;
	private Vector3 _scale = Vector3.one;

	private float _waypointDistance;
	private float moveTimerDelta;

	public override void OnStart()
	{
		_scale = transform.localScale;
		_scaleX = Mathf.Abs(transform.localScale.x);
	}

	public override TaskStatus OnUpdate() {
		if (Target.Value == null) {
			return TaskStatus.Failure;
		}
		
		// Move follows whatever path SetList last stored.
		FindPath(Owner.transform.position,Target.Value.position);
		if (Path.Count > 0) {
			Move();
		}

		// This distance leaves out z, as Move keeps the owner's own z.
		if (Vector2.Distance(Owner.transform.position, Target.Value.position) <= ArriveDistance) {
			return TaskStatus.Success;
		}

		return TaskStatus.Running;
	}

    /// <summary>
    /// 搜索路径
    /// </summary>
    public void FindPath(Vector3 startPosition, Vector3 endPosition) {
	    MonoSingleton<FindPathMgr>.Instance.InsertInQueue(startPosition,endPosition,SetList);
    }
    /// <summary>
    /// 设置List
    /// </summary>
    protected virtual void SetList(List<Vector3> path) {
		// A null result keeps the current path.
		if (path == null) {
			return;
		}

        Path.Clear();
		// The received list itself is kept and consumed by Move.
		Path = path;
	}

    private void Move() {
	    moveTimerDelta += Time.deltaTime;
		// Step length is speed times the frame's deltaTime, e.g. 5 × 0.02 = 0.1 units.
		_checkDis = Time.deltaTime * MoveSpeed.Value;

		_waypointDistance = Vector3.Distance(transform.position, Path[0]);

        // Drops waypoints within one step plus 0.1; the last one only once within ArriveDistance.
        while (_waypointDistance < (_checkDis+0.1f)) {
			{
                //当前距离小于ArriveDistance  则目标为终点  反之为路径
                if (Path.Count == 1) {
					if (_waypointDistance < ArriveDistance) {
						
						moveTimerDelta = 0f;
						Path.RemoveAt(0);
					}
					else {
						break;
					}
				}
				else {
					moveTimerDelta = 0f;
					Path.RemoveAt(0);
				}
			}
			
            //如果已经到达
            if (Path.Count == 0) {
				return;
			}

			_waypointDistance = Vector3.Distance(transform.position, Path[0]);
		}

        //移动计数器到达时间
        if (moveTimerDelta >=0.7f) {
            moveTimerDelta = 0f;
		    Path.Clear();
        }

        if (Path.Count < 1) {
            return;
        }

        // The waypoint's z is replaced by the owner's z, so movement stays in the owner's plane.
        ignoreZ = new Vector3(Path[0].x, Path[0].y, transform.position.z);
        tarPos = Vector3.MoveTowards(transform.position, ignoreZ, _checkDis);
        transform.position = tarPos;

        // Facing flips only while more than 0.3 units of x remain. For example, moving from x = 0
        // toward x = 2 gives -2, so scale.x becomes -_scaleX.
        if (Mathf.Abs(tarPos.x - ignoreZ.x) >= 0.3f) {
            _scale.x = (tarPos.x - ignoreZ.x < 0 ? -1 : 1) * _scaleX;
            transform.localScale = _scale;
        }
	}
}
