/*
 * Shows fading tip text on one instance that persists across scenes. ShowTip sets or appends the
 * message and makes the text opaque, then Update fades it toward transparent and hides it once
 * alpha drops below 0.3. The setters return the instance so calls can be chained.
 */
using UnityEngine;
using VelroVia;
using UnityEngine.UI;

public class TipUI:MonoBehaviour
{
    public static TipUI Instance { get; private set; }
    
    private Text text;
    private Outline outline;
    
    private bool showing;
    private string contain = string.Empty;
    private Color tar = new Color(1,1,1,0);
    private float _speed = 0.5f;

    void Awake()
    {
        // A later duplicate destroys its own object, so the first instance is kept.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        // The setters and Update rely on the text and outline found here.
        text = GameTool.FindChild<Text>(this.transform,"Text");
        outline = text.transform.GetComponent<Outline>();
    }

    public TipUI SetOutlintColor(Color color)
    {
        outline.effectColor = color;
        return this;
    }

    public TipUI BackOutlintColor()
    {
        outline.effectColor = Color.red;
        return this;
    }

    public TipUI ShowTip(string str,float time = 2)
    {
        // While a tip is still visible, new text is added on a new line instead of replacing it.
        if (showing)
        {
            contain += "\n" + str;
        }
        else
        {
            contain = str;
        }
        text.color = Color.white;
        // Speed is the reciprocal of time, so 2 seconds gives 0.5.
        _speed = 1f/time;
        showing = true;
        return this;
    }
    public TipUI ShowTip(string format,params object[] args)
    {
        ShowTip(string.Format(format, args));
        showing = true;
        return this;
    }
    public TipUI SetTime(float time)
    {
        _speed = 1f/time;
        return this;
    }
    public TipUI Clear()
    {
        contain= string.Empty;
        text.color = Color.clear;
        showing = false;
        return this;
    }

    void Update()
    {
        if (text.color.a >= 0.3f)
        {
            // Lerping by unscaled delta times speed gives exponential decay that ignores time
            // scale; at 60 fps and speed 0.5, each frame closes about 0.8% of the gap.
            text.color = Color.Lerp(text.color, tar, Time.unscaledDeltaTime * _speed);
            text.text = contain;
            showing = true;
        }
        else
        {
            text.color = Color.clear;
            showing = false;
        }
    }
}
