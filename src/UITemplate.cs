using UnityEngine;

/// <summary>
///     UI模板组件
/// </summary>
[DisallowMultipleComponent]
public class UITemplate:MonoBehaviour {

}

/// <summary>
///     UI模板子类
/// </summary>
[DisallowMultipleComponent]
public class UITemplateChild: UITemplate {

}
