/*
 * Scrolls the RawImage texture sideways, adding Speed to uvRect.x every second, starting from the
 * image's own uvRect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class MoveRawImg : MonoBehaviour
{
    private RawImage img = null;
    private Rect rect = new Rect(0, 0, 1, 1);
    public float Speed = 1;

    private void Start()
    {
        img = GetComponent<RawImage>();
        if (img != null)
        {
            rect = img.uvRect;
        }
    }

    private void Update()
    {
        if (img != null)
        {
            rect.x += Time.deltaTime * Speed;
            img.uvRect = rect;
        }
    }
}
