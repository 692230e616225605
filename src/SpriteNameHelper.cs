/// <summary>
/// Sprite names come in pairs, selected and normal or on and off, so a toggle swaps between the two
/// constants of one pair.
/// </summary>
public class SpriteNameHelper
{
    //按钮选中
    public const string SwitchBtnSelected = "btn_number_checkbox";
    public const string SwitchBtnNormal = "btn_number_normal";

    /// <summary>
    /// Tag buttons show selection by colour: yellow when selected, blue otherwise.
    /// </summary>
    public const string TagBtnSelected = "btn_yellow";
    public const string TagBtnNormal = "btn_blue";

    public const string MusicOn = "icon_on_music";
    public const string MusicOff = "icon_off_music";

    public const string SoundOn = "icon_on_sound";
    public const string SoundOff = "icon_off_sound";
}
