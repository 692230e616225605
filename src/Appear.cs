/*
 * Plays a one-shot appear animation on a child skeleton, optionally after a delay, then runs a
 * callback and destroys its own game object. StartAppear must be called before Unity runs Start,
 * because Start reads the stored delay and callback.
 */
using System.Collections;
using VelroVia;
using Spine.Unity;
using UnityEngine;

public class Appear : UnityEngine.MonoBehaviour {
    private System.Action _callback;
    private SkeletonAnimation AppearAnim;
    private float _delay;

    public void StartAppear(System.Action callback, float delay) {
        _callback = callback;
        _delay = delay;
    }

    private IEnumerator Start() {
        AppearAnim = GameTool.FindChild<SkeletonAnimation>(transform, "appear");
        AppearAnim.gameObject.SetActive(false);
        // A delay of 0.05 seconds or less starts the animation at once.
        if (_delay > 0.05f) {
            yield return new WaitForSeconds(_delay);
        }
        AppearAnim.gameObject.SetActive(true);
        AppearAnim.state.SetAnimation(0, "chuansong2", false).Complete += entry => {
            AppearAnim.gameObject.SetActive(false);
            if (_callback != null) {
                _callback();
            }
            Destroy(gameObject);
        };
    }

    private void OnDestroy() {
        StopAllCoroutines();
    }
}
