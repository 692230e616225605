using System;

/// <summary>
/// 寻路网格的节点
/// </summary>
[Serializable]
public class Node
{
    /// <summary>
    /// 网格坐标
    /// </summary>
    public int x;
    public int y;
    /// <summary>
    /// 按行排列的编号，作为搜索数组的下标
    /// </summary>
    public int ID;
    /// <summary>
    /// 世界坐标
    /// </summary>
    public float xCoord;
    public float yCoord;
    public float zCoord;
    public bool walkable;
    /// <summary>
    /// 搜索中的父节点，不保存
    /// </summary>
    [NonSerialized]
    public Node parent;
    public int F;
    public int G;
    public int H;
    /// <summary>
    /// 在开放列表堆中的位置
    /// </summary>
    public int sortedIndex;

    /// <summary>
    /// 供反序列化使用
    /// </summary>
    private Node()
    {
    }

    public Node(int x, int y, float yCoord, int id, float xCoord, float zCoord, bool walkable, Node parent)
    {
        this.x = x;
        this.y = y;
        this.yCoord = yCoord;
        this.ID = id;
        this.xCoord = xCoord;
        this.zCoord = zCoord;
        this.walkable = walkable;
        this.parent = parent;
    }
}
