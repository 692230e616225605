/*
 * Serializable map record holding x, y and a node list, which starts empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class MapJson
{
    public int x;
    public int y;
    public List<Node> Nodes1;
    public MapJson()
    {
        Nodes1 = new List<Node>();
    }
} 
