/*
 * Builds the context in Awake, then opens the battle panel and keeps this object and the canvas
 * across scenes.
 */
using strange.extensions.context.impl;
using UnityEngine;

public class SweetContextView : ContextView
{
    void Awake()
    {
        context = new SweetContext(this);
    }

    void Start()
    {
        UIManager.Instance.PushPanel(UIPanelType.Battle);
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(UIManager.Instance.CanvasTransform);
    }
    
}
