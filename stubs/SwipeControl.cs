// Stand-in for the SwipeControl asset script: a small working replacement written from
// RPG2048Manager's calls. It reads a mouse press, drag and release from Input and sends the
// direction of the swipe, one of eight, to the method that was set.
using System;
using UnityEngine;

public class SwipeControl : MonoBehaviour
{
    /// <summary>
    /// Counter-clockwise from the right, 45 degrees apart.
    /// </summary>
    public enum SWIPE_DIRECTION { SD_RIGHT, SD_UP_RIGHT, SD_UP, SD_UP_LEFT, SD_LEFT, SD_DOWN_LEFT, SD_DOWN, SD_DOWN_RIGHT }

    /// <summary>
    /// A shorter drag is a touch, not a swipe.
    /// </summary>
    public float minDistance = 30f;

    Action<SWIPE_DIRECTION> methodToCall;
    bool locked;
    bool pressed;
    Vector3 start;

    public void SetMethodToCall(Action<SWIPE_DIRECTION> callback)
    {
        methodToCall = callback;
        locked = false;
    }

    /// <summary>
    /// Drops a swipe in progress; nothing is sent until SetMethodToCall again.
    /// </summary>
    public void Lock()
    {
        locked = true;
        pressed = false;
    }

    void Update()
    {
        if (locked) return;
        if (Input.GetMouseButtonDown(0))
        {
            pressed = true;
            start = Input.mousePosition;
        }
        if (!pressed || !Input.GetMouseButtonUp(0)) return;
        pressed = false;
        Vector3 drag = Input.mousePosition - start;
        if (Mathf.Sqrt(drag.x * drag.x + drag.y * drag.y) < minDistance || methodToCall == null) return;
        int sector = (int)System.Math.Round(Mathf.Atan2(drag.y, drag.x) * Mathf.Rad2Deg / 45f);
        methodToCall((SWIPE_DIRECTION)((sector + 8) % 8));
    }
}
