/*
 * Drives the game stage from swipe input. Awake starts the stage. Each frame, the static input
 * lock is first applied to or lifted from the swipe control, and then the stage is advanced.
 */
using UnityEngine;

public class RPG2048Manager : MonoBehaviour
{
    public Stage stage;
    public SwipeControl swipe;

    const bool EightDirection = false;

    public static bool InPutLock = false;

    void Awake()
    {
        stage.StageStart();
    }

    /// <summary>
    /// Diagonal swipes map to the four moves: for example, down-left becomes Down and up-left
    /// becomes Left. Any other direction is ignored.
    /// </summary>
    void InputCallBack(SwipeControl.SWIPE_DIRECTION iDirect)
    {
        if (iDirect == SwipeControl.SWIPE_DIRECTION.SD_DOWN_LEFT)
        {
            stage.InputState(InputState.Down);
        }
        else if (iDirect == SwipeControl.SWIPE_DIRECTION.SD_UP_RIGHT)
        {
            stage.InputState(InputState.Up);
        } 
        else if (iDirect == SwipeControl.SWIPE_DIRECTION.SD_UP_LEFT)
        {
            stage.InputState(InputState.Left);
        } 
        else if (iDirect == SwipeControl.SWIPE_DIRECTION.SD_DOWN_RIGHT)
        {
            stage.InputState(InputState.Right);
        }
    }

    void InPutUpdate()
    {
        if (InPutLock)
        {
            swipe.Lock();
            swipe.enabled = false;
            return;
        }

        swipe.enabled = true;
        // The callback is registered again on every unlocked frame.
        swipe.SetMethodToCall(InputCallBack);
    }

    void Update()
    {
        InPutUpdate();
        stage.StageUpdate();
    }
}
