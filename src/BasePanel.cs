/*
 * Base for UI panels whose visibility and input are driven by a CanvasGroup on the same
 * GameObject. Enter shows the panel and enables it, pause keeps it visible but stops input and
 * raycasts, resume restores them, and exit hides and disables it.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour {
    private CanvasGroup canvasGroup;

    public CanvasGroup CanvasGroup {
        get {
            // The component is looked up on first use and then cached; while it is still null, the
            // lookup repeats on every access.
            if (canvasGroup == null) {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            return canvasGroup;
        }
    }

    public virtual void OnEnter() {
        CanvasGroup.alpha = 1f;
        CanvasGroup.interactable = true;
        CanvasGroup.blocksRaycasts = true;
    }

    public virtual void OnPause() {
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
    }

    public virtual void OnResume() {
        CanvasGroup.interactable = true;
        CanvasGroup.blocksRaycasts = true;
    }

    public virtual void OnExit() {
        CanvasGroup.alpha = 0f;
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
    }

    public virtual void OnClosePanel() {
        UIManager.Instance.PopPanel();
    }

}
