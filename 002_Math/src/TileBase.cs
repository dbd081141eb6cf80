using UnityEngine;

public class TileBase : MonoBehaviour
{
    /// <summary>
    /// 타일 X위치
    /// </summary>
    public int X = 0;

    /// <summary>
    /// 타일 Y위치
    /// </summary>
    public int Y = 0;

    /// <summary>
    /// Stores the tile's grid position. X and Y stay 0 until this is called.
    /// </summary>
    public void Setting( int _x,int _y) 
    {
        X = _x;
        Y = _y;
    }
}
