using UnityEngine;
/// <summary>
/// 寻路主类
/// </summary>
public class SweetPathFinder : MonoBehaviour
{
	/// <summary>
	/// 主地图
	/// </summary>
	[HideInInspector]
	public Node[,] Map;
	/// <summary>
	/// 启发速率
	/// </summary>
	public int HeuristicAggression;
	/// <summary>
	/// 地图开始位置
	/// </summary>
	public Vector2 MapStartPosition;
	/// <summary>
	/// 地图结束位置
	/// </summary>
	public Vector2 MapEndPosition;
	/// <summary>
	/// 不允许的寻路层
	/// </summary>
	public LayerMask DisallowedLayer;
	/// <summary>
	/// 一个节点大小
	/// </summary>
	public float Tilesize = 1;
	/// <summary>
	/// 忽略
	/// </summary>
	public int IgnoreInternal = 1;
	/// <summary>
	/// 地图id
	/// </summary>
	public int MapID = 1;
	/// <summary>
	/// 地图父节点
	/// </summary>
	public Transform Parent;
	/// <summary>
	/// 是否允许斜向移动
	/// </summary>
	public bool MoveDiagonal = true;


	/// <summary>
	/// 初始化
	/// </summary>
	void Awake()
	{
		Init();
	}
	public void Init()
	{
		FindPathMgr.Instance.Create2DMap(this);
	}

}
