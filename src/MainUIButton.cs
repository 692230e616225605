using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelroVia;

/// <summary>
/// 控制Player的按钮
/// </summary>
[RequireComponent(typeof(Button))]
public class MainUIButton : SimpleButton
{
    /// <summary>
    /// Seconds since the last press; only counted while the button is in its cooldown.
    /// </summary>
    private float _timer;
    private Button _btn;
    public float CDTime = 3;
    private bool _donCD = false;

    private Text _showTime;

    private void Start()
    {
        _btn = GetComponent<Button>();
        _showTime = GameTool.FindChild<Text>(transform, "time_txt");
        _showTime.text = string.Empty;
        // True means no cooldown: presses and releases then go straight to the base button.
        _donCD = CDTime <= 0;
    }

    private void Update()
    {
        if (!_donCD && !_btn.interactable)
        {
            // Scaled deltaTime, so the countdown freezes while timeScale is 0; with CDTime 3 and
            // 1.5 s elapsed the label shows "1.5".
            _timer += Time.deltaTime;
            _showTime.text = (CDTime - _timer).ToString("0.0");
            if (_timer >= CDTime)
            {
                _showTime.text = string.Empty;
                _btn.interactable = true;
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // A dead player blocks only the Attack and Skill buttons; other button names still
        // respond.
        if (ButtonName == "Attack" || ButtonName == "Skill")
        {
            if (Player.Instance != null && Player.Instance.IsDead)//如果死亡，不响应
            {
                return;
            }
        }
        if (!_donCD)
        {
            if (!_btn.interactable)
            {
                // A press during cooldown is dropped before reaching the base button.
                return;
            }
            _timer = 0;
            _btn.interactable = false;
            // The virtual press is released 0.2 s later by name-based Invoke, because real
            // releases are ignored in cooldown mode.
            Invoke("PointerUp", 0.2f);
        }
        base.OnPointerDown(eventData);
    }

    private void PointerUp()
    {
        _virtualButton.Release();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // With a cooldown, the finger lifting does nothing; the timed PointerUp does the release
        // instead.
        if (!_donCD)
        {
            return;
        }
        base.OnPointerUp(eventData);
    }
}
