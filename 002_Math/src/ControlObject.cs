using UnityEngine;
using System.Collections.Generic;

public static class ControlObject
{
    /// <summary>
    /// 목록을 섞는다
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        MathSystem.Shuffle(ref list);
    }

    /// <summary>
    /// Puts child under parent, then sets its local scale.
    /// </summary>
    public static void SetParent(Transform parent, Transform child, Vector3 scale)
    {
        child.SetParent(parent);
        child.localScale = scale;
    }
}
