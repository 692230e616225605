using UnityEngine;

public class GameRoot : MonoBehaviour {

    // Use this for initialization
    void Start() {
        // Puts the battle panel on the UI stack as the first panel at startup.
        UIManager.Instance.PushPanel(UIPanelType.Battle);
    }

}
