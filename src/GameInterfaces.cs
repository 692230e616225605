using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 接收爆炸结果的回调
/// </summary>
public interface IExplodeEventCallback
{
    void Receive(ExplodeCallBackInfo info);
}

/// <summary>
/// 被爆炸波及
/// </summary>
public interface IByExplosion
{
    void ByExplosion(BaseExplode explode);
}

/// <summary>
/// 进入坑
/// </summary>
public interface IPitEnter
{
    void ByPitEnter();
}

/// <summary>
/// 停留在坑中
/// </summary>
public interface IPitStaryIn
{
    void ByPitStaryIn();
}

/// <summary>
/// 接收天赋的对象
/// </summary>
public interface ITalent
{
    TalentData[] Datas { get; set; }
    void AddTalent(TalentData[] datas);
    void RemoveTalent();
}

/// <summary>
/// 暴击天赋
/// </summary>
public interface ITalentIncreaseCrit
{
    float IncreaseCritRate { get; }
}

/// <summary>
/// 恢复天赋
/// </summary>
public interface ITalentRecover
{
    float RecovePerSec { get; }
    void UpdateRecover();
}

/// <summary>
/// 重生天赋
/// </summary>
public interface ITalentRebirth
{
    bool CanRebirth { get; }
    void Rebirth();
}

/// <summary>
/// 护盾天赋
/// </summary>
public interface ITalentShield
{
    bool HaveShield { get; }
    float ShieldTimer { get; }
    void ReSetTimer();
    void ConsumeShield();
    void GetShield();
    void UpdateShield();
}

/// <summary>
/// 切换炸弹
/// </summary>
public interface IChangeBomb
{
    void ChangeBomb(BombType bomb);
}

/// <summary>
/// 由MyScroll转发点击和拖拽事件的对象
/// </summary>
public interface IScrollEvent
{
    RectTransform GetRoleImgRectTransform();
    void Register(MyScroll scroll);
    void OnBeginDrag(PointerEventData eventData);
    void OnEndDrag(PointerEventData eventData);
    void OnDrag(PointerEventData eventData);
    void OnPointerDown(PointerEventData eventData);
    void OnPointerUp(PointerEventData eventData);
    void OnPointerClick(PointerEventData eventData);
}

/// <summary>
/// 查找子物体上的组件
/// </summary>
public interface IFindComponent
{
    void FindChildComponent();
}

/// <summary>
/// 引用界面上的组件
/// </summary>
public interface IReferenceViewComponent
{
    void ReferenceViewComponent();
}
