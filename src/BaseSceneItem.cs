/*
 * Scene decoration that reacts to explosions: barriers shake, and botany plays a "hit" animation
 * on track 1 over its idle loop on track 0. Botany also reacts when an object on the root layer
 * enters its trigger.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class BaseSceneItem : UnityEngine.MonoBehaviour, IByExplosion {
    public SceneItemType ItemType;
    public bool Loop;
    private bool _played;
    private SkeletonAnimation _anim;
    public bool Once = true;

    private void Start() {
        if (ItemType == SceneItemType.Botany) {
            _anim = GetComponent<SkeletonAnimation>();
            _anim.loop = false;
            // A static body lets the item receive 2D trigger callbacks without being moved by
            // physics.
            gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            List<string> names = new List<string>();
            foreach (Spine.Animation animation in _anim.Skeleton.Data.Animations.Items) {
                names.Add(animation.Name);
            }
            if (names.Contains("idle")) {
                _anim.AnimationState.SetAnimation(0, "idle", true);
            }
        }
        ReSet();
    }

    public void ReSet() {
        _played = false;
    }

    public void ByExplosion(BaseExplode explode) {
        switch (ItemType) {
        case SceneItemType.Barrier:
            ShakeObj.PlayShake(transform);
            break;
        case SceneItemType.Botany:
            // With Once set, only the first hit plays until ReSet clears _played.
            if (Once && _played) {
                return;
            }
            _played = true;
            _anim.AnimationState.ClearTrack(1);
            Spine.TrackEntry entry = _anim.AnimationState.AddAnimation(1, "hit", Loop, 0f);
            // A non-looping hit clears track 1 when it finishes, so track 0 shows again.
            if (!Loop) {
                entry.Complete += trackEntry => {
                    _anim.AnimationState.ClearTrack(1);
                };
            }
            break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (ItemType == SceneItemType.Botany && collision.gameObject.layer == LayerHelper.RootLayerIndex) {
            // The botany branch never reads the null explode.
            ByExplosion(null);
        }
    }
}
