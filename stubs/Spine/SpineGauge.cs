// Stand-in for the Spine examples' SpineGauge component that src/Spine/Unity/Examples/
// AttackSpineboy.cs fills: own code, a plain MonoBehaviour that keeps how full the gauge is.
using UnityEngine;

namespace Spine.Unity.Examples
{
    public class SpineGauge : MonoBehaviour
    {
        /// <summary>How full the gauge shows, 0 to 1.</summary>
        public float fillPercent;
    }
}
