/*
 * Turns the object each frame by direction × speed × 100 degrees per second; the defaults give 100
 * degrees per second about Z.
 */
using UnityEngine;

namespace Spine.Unity.Examples
{
    public class Rotator : MonoBehaviour
    {
        public Vector3 direction = new Vector3(0, 0, 1);
        public float speed = 1;

        // Update is called once per frame
        void Update()
        {
            transform.Rotate(direction * speed * Time.deltaTime * 100);
        }
    }
}
