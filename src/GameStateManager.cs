/*
 * Holds the current game state and announces each change through the StateChanged event. The state
 * starts from the inspector value in Awake, and that initial value is logged and raised once. The
 * ChangeTo methods all go through ChangeState, which ignores a request for the state already
 * current, so listeners hear only real transitions. The Is properties are simple comparisons
 * against the current state.
 */
using System;
using UnityEngine;

public class GameStateManager : MonoBehaviour
{
    [Header("State")]
    [SerializeField]
    private GameState initialState;

    [Header("Debug")]
    [SerializeField]
    private bool logStateChanges = true;

    private GameState currentState;

    /// <summary>
    /// Raised with the new state after currentState is updated, so handlers reading CurrentState
    /// see the new value.
    /// </summary>
    public event Action<GameState> StateChanged;

    public GameState CurrentState
    {
        get
        {
            return currentState;
        }
    }

    public bool IsTitle
    {
        get
        {
            return currentState == GameState.Title;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return currentState == GameState.Playing;
        }
    }

    public bool IsStageClear
    {
        get
        {
            return currentState == GameState.StageClear;
        }
    }

    public bool IsGameOver
    {
        get
        {
            return currentState == GameState.GameOver;
        }
    }

    private void Awake()
    {
        InitializeState();
    }

    private void InitializeState()
    {
        currentState = initialState;

        if (logStateChanges)
        {
            Debug.Log("GameState initialized: " + currentState);
        }

        // Raised even though there is no previous state, so listeners already subscribed at this
        // point receive the starting state.
        if (StateChanged != null)
        {
            StateChanged(currentState);
        }
    }

    public void ChangeState(GameState nextState)
    {
        // Requests for the current state do nothing: no log and no event.
        if (currentState == nextState)
        {
            return;
        }

        GameState previousState = currentState;
        currentState = nextState;

        if (logStateChanges)
        {
            Debug.Log("GameState changed: " + previousState + " -> " + currentState);
        }

        if (StateChanged != null)
        {
            StateChanged(currentState);
        }
    }

    public void ChangeToTitle()
    {
        ChangeState(GameState.Title);
    }

    public void ChangeToPlaying()
    {
        ChangeState(GameState.Playing);
    }

    public void ChangeToStageClear()
    {
        ChangeState(GameState.StageClear);
    }

    public void ChangeToGameOver()
    {
        ChangeState(GameState.GameOver);
    }
}
