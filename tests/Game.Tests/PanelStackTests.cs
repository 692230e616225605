using UnityEngine;
using Xunit;

// J27: the panel stack. GameRoot pushes the Battle panel that Resources/UIPanelType names; the
// panel's close pops it.
public class PanelStackTests
{
    [Fact]
    public void GameRootPushesTheBattlePanelAndClosingPopsIt()
    {
        World.Start();
        new GameObject("GameRoot").AddComponent<GameRoot>();
        World.Step();
        BasePanel panel = Object.FindObjectOfType<BasePanel>();
        Assert.NotNull(panel);
        Assert.Equal("Canvas", panel.transform.parent.name);
        Assert.Equal(1f, panel.CanvasGroup.alpha);
        Assert.True(panel.CanvasGroup.interactable && panel.CanvasGroup.blocksRaycasts);

        panel.OnClosePanel();
        Assert.Equal(0f, panel.CanvasGroup.alpha);
        Assert.False(panel.CanvasGroup.interactable || panel.CanvasGroup.blocksRaycasts);
        // Popping an empty stack does nothing.
        panel.OnClosePanel();

        // A later push shows the same, kept panel.
        UIManager.Instance.PushPanel(UIPanelType.Battle);
        Assert.Equal(1f, panel.CanvasGroup.alpha);
        Assert.Single(Object.FindObjectsOfType<BasePanel>());
        Assert.Empty(StandIn.Player.Errors);
    }
}
