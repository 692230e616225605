/// <summary>
/// Sound clip names grouped into buttons, effects and other sounds.
/// </summary>
public class SoundName
{
    //按钮
    public const string NormalBtn = "S_1";
    public const string CompoundBtn = "S_2";
    //特效
    public const string CatchMoney = "S_3";
    public const string CatchBomb = "S_4";
    public const string AccountBling = "S_5";
    //其他
    public const string Explod = "clip_explod";
}
