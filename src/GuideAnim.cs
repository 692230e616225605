/*
 * Drives a shader-based guide mask on this object's Image. Show places the mask centre on a target
 * rectangle and starts the radius value at the farthest canvas corner. Update then eases that
 * value down to half the target's diagonal each frame.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class GuideAnim : MonoBehaviour
{
    public Image target;
    Vector4 center;
    Material material;
    float diameter;
    float current;
    float yVelocity;
    public void Show(Canvas canvas, RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        Show(canvas, corners);
    }
    public void Show(Canvas canvas, Vector3[] corners)
    {
        diameter = Vector2.Distance(WordToCanvasPos(canvas, corners[0]), WordToCanvasPos(canvas, corners[2])) / 2;
        // GetWorldCorners lists bottom-left, top-left, top-right, bottom-right, so this takes the
        // midpoint; for example, corners[0]=(10,20), corners[3].x=50 and corners[1].y=60 give
        // (30,40).
        float x = corners[0].x + (corners[3].x - corners[0].x) / 2;
        float y = corners[0].y + (corners[1].y - corners[0].y) / 2;
        Vector3 centerPos = new Vector3(x, y, 0);
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, centerPos, canvas.GetComponent<Camera>(), out pos);
        centerPos = new Vector4(pos.x, pos.y, 0, 0);

        material = GetComponent<Image>().material;
        material.SetVector("_Center", centerPos);
        material.SetColor("_Color", new Color(0, 0, 0, 0.7f));
        (canvas.transform as RectTransform).GetWorldCorners(corners);
        for (int i = 0; i < corners.Length; i++)
        {
            current = Mathf.Max(Vector3.Distance(WordToCanvasPos(canvas, corners[i]), centerPos), current);
        }
        material.SetFloat("_Silder", current);
    }
    void Update()
    {
        // Uses unscaled time so the ease still runs when the time scale is 0, and writes to the
        // material only when the value has changed.
        var smoothed = Mathf.SmoothDamp(current, diameter, ref yVelocity, 0.2f, float.MaxValue, Time.unscaledDeltaTime);
        if (!Mathf.Approximately(smoothed, current))
        {
            current = smoothed;
            material.SetFloat("_Silder", current);
        }
    }
    //世界转为画布坐标
    Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
    {
        Vector2 canvasPos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world, canvas.GetComponent<Camera>(), out canvasPos);
        return canvasPos;
    }
}
