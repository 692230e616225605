/*
 * Shows a frame-rate readout: Update accumulates one rate sample per frame and, once a second of
 * frame time has passed, averages the samples into a label string that OnGUI draws at the top-left
 * only while isShow is set.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    private float _accum;
    private int _frames;
    private float _timeLeft;
    private float _updateInterval = 1f;
    public bool isShow;
    private GUIStyle style = new GUIStyle();

    private string show = string.Empty;
    void Start()
    {
        _timeLeft = _updateInterval;
        style.fontSize = 30;
        style.normal.textColor = Color.white;
    }

    void Update()
    {
        _timeLeft -= Time.deltaTime; 
        // Each sample is timeScale divided by the frame's delta, so a 0.02 s frame at timeScale 1
        // adds 50.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;
        if (_timeLeft <= 0.0f)
        {
            float fps = _accum / _frames;
            show = string.Format("FPS:{0:F2}", fps);
            _timeLeft = _updateInterval;
            _accum = 0.0f;
            _frames = 0;
        }
    }

    void OnGUI()
    {
        if (isShow)
        {
            GUI.Label(new Rect(0, 0, 200, 50), show, style);
        }
    }
}
