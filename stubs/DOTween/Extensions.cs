// Stand-in for DOTween's extension methods (DG.Tweening.ShortcutExtensions, TweenSettingsExtensions,
// TweenExtensions): own code, only the shortcuts, settings and controls that src/ calls. The
// settings return the tween itself so calls chain, as in DOTween.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(new Vector3Tweener(target, () => target.localScale, v => target.localScale = v, s => endValue, duration, false));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenRunner.Add(new Vector3Tweener(target, () => target.position, v => target.position = v, s => endValue, duration, snapping));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenRunner.Add(new Vector3Tweener(target, () => target.localPosition,
                v => { Vector3 p = target.localPosition; p.y = v.y; target.localPosition = p; },
                s => new Vector3(s.x, endValue, s.z), duration, snapping));
        }

        /// <summary>Shakes localScale by up to strength on each axis, about vibrato times a second, fading out.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3Tweener t = new Vector3Tweener(target, () => target.localScale, v => target.localScale = v, s => s, duration, false);
            t.m_shake = ShakePoints(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
            return TweenRunner.Add(t);
        }

        /// <summary>Shakes the local rotation (Euler degrees) by up to strength on each axis, fading out.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3Tweener t = new Vector3Tweener(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), s => s, duration, false);
            t.m_shake = ShakePoints(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
            return TweenRunner.Add(t);
        }

        /// <summary>
        /// Offsets at even steps: each turns from the one before by about 180 degrees, give or take
        /// randomness, at a strength that falls to nothing when fadeOut; the last is zero.
        /// </summary>
        private static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] points = new Vector3[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < n; i++)
            {
                float k = fadeOut ? 1f - (float)i / n : 1f;
                float rad = angle * Mathf.Deg2Rad;
                float c = Mathf.Cos(rad), s = Mathf.Sin(rad);
                points[i] = i == 0 ? Vector3.zero : new Vector3(strength.x * c * k, strength.y * s * k, strength.z * (c + s) * 0.5f * k);
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
            }
            points[n] = Vector3.zero;
            return points;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || t.m_killed) return t;
            t.m_delay = delay;
            if (!t.m_started)
            {
                t.m_elapsedDelay = 0;
                t.m_delayComplete = delay <= 0;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.m_killed) return t;
            t.m_loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.m_loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || t.m_killed) return t;
            t.m_ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween { return SetAutoKill(t, true); }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t == null || t.m_killed) return t;
            t.m_autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && !t.m_killed) t.m_onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && !t.m_killed) t.m_onComplete = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && !t.m_killed) t.m_onRewind = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !Alive(t, "Play")) return t;
            if (!t.m_complete || t.m_backwards) t.m_playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !Alive(t, "Pause")) return t;
            t.m_playing = false;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (!Alive(t, "PlayForward")) return;
            t.m_backwards = false;
            if (!t.m_complete) t.m_playing = true;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (!Alive(t, "PlayBackwards")) return;
            t.m_backwards = true;
            t.m_complete = false;
            t.m_playing = true;
        }

        /// <summary>Back to the start (delay too, unless includeDelay is false) and playing forward.</summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!Alive(t, "Restart")) return;
            if (changeDelayTo >= 0) t.m_delay = changeDelayTo;
            t.Rewind(includeDelay);
            t.m_forwardSinceRewind = true;
            t.m_playing = true;
        }

        /// <summary>Stops the tween for good; with complete, it first jumps to its end (OnComplete fires).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.m_killed) return;
            if (complete) t.Complete();
            t.Kill();
        }

        public static bool IsPlaying(this Tween t)
        {
            return Alive(t, "IsPlaying") && t.m_playing;
        }

        public static bool IsComplete(this Tween t)
        {
            return Alive(t, "IsComplete") && t.m_complete;
        }

        private static bool Alive(Tween t, string call)
        {
            if (!t.m_killed) return true;
            Debug.LogWarning("DOTween: " + call + " on a tween that was killed");
            return false;
        }
    }
}
