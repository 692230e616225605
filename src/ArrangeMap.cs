/*
 * Keeps a child mesh sorted by height on the Barrier layer. A few times per second its order
 * becomes minus y times 100, so lower objects draw in front.
 */
using UnityEngine;

public class ArrangeMap : MonoBehaviour
{
    private MeshRenderer mr;
    public int UpdatePer =5;  //每秒更新的次数
    private float timer =1;

    private void Start()
    {
        mr = GetComponentInChildren<MeshRenderer>();
        mr.sortingLayerName = "Barrier";
    }
    
    private void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 1.0f / UpdatePer)
        {
            timer = 0;
        	// For example, y = 2.35 gives order -235.
        	mr.sortingOrder =-(int)(transform.position.y*100);
        }
    }
}
