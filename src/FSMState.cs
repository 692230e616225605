using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状态基类
/// 维护着转换条件到下一个状态的映射
/// </summary>
public abstract class FSMState {
    /// <summary>
    /// 转换条件 -> 状态ID
    /// </summary>
    protected Dictionary<Transition, StateID> map = new Dictionary<Transition, StateID>();

    protected StateID stateID;

    /// <summary>
    /// 状态ID
    /// </summary>
    public StateID ID { get { return stateID; } }

    /// <summary>
    /// 所属的状态机，由FSMSystem.AddState设置
    /// </summary>
    public FSMSystem fsm;

    /// <summary>
    /// 添加转换条件
    /// </summary>
    public void AddTransition(Transition trans, StateID id) {
        if (trans == Transition.NullTransition) {
            Debug.LogError("NullTransition is not allowed for a real transition");
            return;
        }
        if (id == StateID.NullStateID) {
            Debug.LogError("NullStateID is not allowed for a real ID");
            return;
        }
        // One transition leads to one state; a second mapping of the same transition is rejected.
        if (map.ContainsKey(trans)) {
            Debug.LogError("State " + stateID + " already has transition " + trans);
            return;
        }
        map.Add(trans, id);
    }

    /// <summary>
    /// 根据转换条件得到下一个状态，没有时返回NullStateID
    /// </summary>
    public StateID GetOutputState(Transition trans) {
        StateID id;
        if (map.TryGetValue(trans, out id)) {
            return id;
        }
        return StateID.NullStateID;
    }

    /// <summary>
    /// 进入状态前
    /// </summary>
    public virtual void DoBeforeEnter() {
    }

    /// <summary>
    /// 离开状态前
    /// </summary>
    public virtual void DoBeforeExit() {
    }

    /// <summary>
    /// 状态中每帧执行，并决定是否转换
    /// </summary>
    public abstract void DoUpdate();
}
