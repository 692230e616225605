using UnityEngine.UI;

/// <summary>
/// 教程对话文本
/// The Text that GuidePanel types its dialogue into.
/// </summary>
public class LinkImageText : Text
{
}
