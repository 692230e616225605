/*
 * Runs a finite state machine over states registered by ID. States are added first, and each one
 * stored gets a back-reference to this machine. Start then picks the initial state and calls its
 * enter hook. PerFormTransition asks the current state where a transition leads, then exits the
 * old state, switches and enters the new one. DisPoseFSM drops every state along with the current
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状态机
/// 维护着一个状态和状态映射列表
/// </summary>
public class FSMSystem {
    /// <summary>
    /// Fsm的状态列表
    /// </summary>
    private Dictionary<StateID, FSMState> states;

    /// <summary>
    /// 当前状态
    /// </summary>
    public FSMState CurrentState { get; private set; }

    public FSMSystem() {
        states = new Dictionary<StateID, FSMState>();
    }

    /// <summary>
    /// 开始一个FSMSystem
    /// </summary>
    ///<param name="id">起始状态的ID</param>
    public void Start(StateID id) {
        FSMState state = null;
        // TryGetValue leaves state null when the ID is not registered, so the null check below
        // also covers the missing case.
        states.TryGetValue(id, out state);
        if (state == null) {
            Debug.LogError("The state " + id + " you want to start is not found in fsm!");
            return;
        }

        // The enter hook runs before CurrentState is assigned, so during this first DoBeforeEnter
        // the property still holds its previous value.
        state.DoBeforeEnter();
        CurrentState = state;
    }

    /// <summary>
    /// 添加状态
    /// </summary>
    /// <param name="state"></param>
    public void AddState(FSMState state) {
        //check for Null reference before adding
        if (state == null) {
            Debug.LogError("The State you want to add is null!");
            return;
        }
        if (states.ContainsKey(state.ID)) {
            Debug.LogError("The State " + state.ID + " you want to add is exist!");
            return;
        }
        states.Add(state.ID, state);
        // The fsm field is set only on a state that was actually stored.
        state.fsm = this;
    }

    /// <summary>
    /// 删除状态
    /// </summary>
    /// <param name="state"></param>
    public void DeleteState(FSMState state) {
        if (state.ID == StateID.NullStateID) {
            Debug.LogError("The State you want to delete is null!");
            return;
        }
        //Search the List and delete the state if it's available
        if (!states.ContainsKey(state.ID)) {
            Debug.LogError("The State " + state.ID + " you want to delete is not exist!");
            return;
        }
        states.Remove(state.ID);
    }

    /// <summary>
    /// 进行状态转换
    /// </summary>
    /// <param name="transition"></param>
    public void PerFormTransition(Transition transition) {
        if (transition == Transition.NullTransition) {
            Debug.LogError("The transition you want to PerForm is null!");
            return;
        }

        StateID id = CurrentState.GetOutputState(transition);
        // A NullStateID result ends the call silently, leaving the current state in place and
        // running no hooks.
        if (id == StateID.NullStateID) {
            return;
        }

        FSMState state = null;
        states.TryGetValue(id, out state);
        if (state == null) {
            Debug.LogError("The state you want to transform is not found in states!");
            return;
        }

        // Exit runs before the swap and enter runs after it, so each hook here runs while
        // CurrentState is its own state.
        CurrentState.DoBeforeExit();
        CurrentState = state;
        CurrentState.DoBeforeEnter();
    }

    /// <summary>
    /// Reset the FSM
    /// </summary>
    public void DisPoseFSM() {
        states.Clear();
        CurrentState = null;
    }
}
