/// <summary>
/// Key names for saved settings and progress values, such as mute flags, energy time and guide
/// progress. Each value equals its constant's name.
/// </summary>
public class PlayerPrefsKeys
{
    public const string MusicMute = "MusicMute";
    public const string SoundMute = "SoundMute";
    public const string LastSelectStar = "LastSelectStar";
    public const string InBattle = "InBattle";
    public const string EnergyTime = "EnergyTime";
    public const string CurrentPower = "CurrentPower";
    public const string GuidePart = "GuidePart";
    public const string ShowOverTip = "ShowOverTip";
}
