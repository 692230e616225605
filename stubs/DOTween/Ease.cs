// Stand-in for DOTween's eases (DG.Tweening.Ease): own code, the eases src/ names (Linear,
// OutBack) and the default OutQuad, from their usual formulas.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset = 0,
        Linear = 1,
        OutQuad = 6,
        OutBack = 27
    }

    internal static class Eases
    {
        private const float BackOvershoot = 1.70158f;

        /// <summary>The eased fraction for a time fraction t in [0, 1].</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutBack:
                    {
                        float u = t - 1f;
                        return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                    }
                default: // OutQuad
                    return -t * (t - 2f);
            }
        }
    }
}
