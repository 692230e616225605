/// <summary>
/// Tag strings for identifying objects by role. Each value matches its constant's name.
/// </summary>
public class TagHelper
{
    public const string Enemy = "Enemy";
    public const string Player = "Player";
    public const string Fade = "Fade";
    public const string Surface = "Surface";
    public const string UICamera = "UICamera";
    public const string Wall = "Wall";
}
