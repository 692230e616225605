/*
 * Each frame moves fx to a named Spine bone's coordinates plus the skeleton graphic's position and
 * Offset, with no rotation or scaling applied.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Animation = Spine.Animation;

public class FxOffset : MonoBehaviour
{
    public SkeletonGraphic sg;
    public Transform fx;
    Bone bone;
    public Vector3 Offset = Vector3.zero;

    void Start()
    {
        bone = sg.Skeleton.FindBone("shade_candy_di");
    }

    void Update()
    {
        fx.position = Offset + new Vector3(bone.worldX, bone.worldY,0)+sg.transform.position;
    }
}
