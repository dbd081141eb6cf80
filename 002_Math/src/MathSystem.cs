using UnityEngine;
using System;
using System.Collections.Generic;
using Math;

public class MathSystem {

    /// <summary>
    /// The range is closed, so both min and max count as between.
    /// </summary>
    public struct MinMaxFunc {
        public float min;
        public float max;
        public MinMaxFunc(float _min, float _max) { min = _min; max = _max; }

        public bool GetBetweenValue(float _var) {
            return _var >= min && _var <= max;
        }
        public float GetRantime() { return UnityEngine.Random.Range(min, max); }
    }

    /// <summary>
    /// These parse helpers throw on malformed input. float.Parse follows the current culture.
    /// </summary>
    public static bool StrToBool(string _str) { return bool.Parse(_str); }
    public static int StrToInt(string _str) { return Int32.Parse(_str); }
    public static uint StrToUint(string _str) { return uint.Parse(_str); }
    public static float StrToFloat(string _str) { return float.Parse(_str); }

    /// <summary>
    /// 피타고라스! x를 구하기
    /// 대부분 땅과의 교점을 찍기 위해 사용됨
    /// </summary>
    public static Vector3 GetXPytha(Vector3 vec, float angle,float OtherY) {
        // Finds the point at height OtherY on a line through vec at angle degrees. Example: vec
        // (0,10), angle 45, OtherY 0 gives x = 10. An angle of 0 divides by tan 0.
        Vector3 tempvec = new Vector3(0f, OtherY, vec.z);
        float y = vec.y - OtherY;

        tempvec.x = vec.x + y / Mathf.Tan(Mathf.Deg2Rad * angle);

        return tempvec;
    }
    /// <summary>
    /// 피타고라스! y를 구하기
    /// 대부분 땅과의 교점을 찍기 위해 사용됨
    /// </summary>
    public static Vector3 GetYPytha(Vector3 vec, float angle, float OtherX)
    {
        // Finds y at x = OtherX on a line through vec. Example: vec (10,0), angle 45, OtherX 0
        // gives y = 10.
        Vector3 tempvec = new Vector3(OtherX, 0f, vec.z);
        float x = vec.x - OtherX;

        tempvec.y = vec.y + x * Mathf.Tan(Mathf.Deg2Rad * angle);

        return tempvec;
    }

    public static float GetDistanc(float x1,float y1,float x2,float y2) {
        //30,30 / 37,2
        //x1 = 30, y1 = 30, x2 = 37, y2 = 2
        return Mathf.Sqrt(((x2 - x1) * (x2 - x1)) + ((y2 - y1) * (y2 - y1)));// Mathf.Sqrt(7*7 + 28*28) = Mathf.Sqrt(49+784) = Mathf.Sqrt(833) = 28.8 
    }
    /// <summary>
    /// Angle from point 1 to point 2 in degrees, in the range 0 to 360. 57.3 approximates 180/pi.
    /// Example: (30,30) to (37,2) gives atan2(-28,7) ≈ -76, then +360 ≈ 284.
    /// </summary>
    public static float getAngle(int x1, int y1, int x2, int y2)
    {
        //30,30 / 37,2
        //x1 = 30, y1 = 30, x2 = 37, y2 = 2
        x2 -= x1;
        y2 -= y1;

        float angle = Mathf.Atan2(y2, x2) * 57.3f;
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }

    public static string GetTimeFromsecond(float _sec) {
        int seconds = (int)_sec;
        // Output is minutes, then "/", then seconds as two digits. Example: 125.4 gives "2/05".
        return HUM_StringControl.Func.PlusStrings((seconds / 60).ToString(), "/", (seconds % 60).ToString("00"));
    }

    private static System.Random rng = new System.Random();

    // 목록을 섞는데 사용할 임시 객체
    public static void Shuffle<T>(ref List<T> list) {
        // Fisher-Yates from the end, swapping each slot with a random index from 0 to n. Lists of
        // 0 or 1 items are unchanged.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// list사이에 data를 넣는다 제일 작거나 큰 것보다 같은 경우도 제일 가까운 쪽을 반환
    /// filenumber로 인덱스를 구할때 쓰자
    /// </summary>
    public static int GetIndex(List<uint> list, uint data)
    {
        // Expects an ascending list. Returns the first index whose value is at least data, or the
        // last index if data is above all values. An empty list gives -1.
        for (int i = 0; i < list.Count ; i++)
        {
            if (data <= list[i])
            {
                return i;
            }
        }
        return list.Count -1;
    }
    /// <summary>
    /// list사이에 data를 넣는다 제일 작거나 큰 것보다 같은 경우도 제일 가까운 쪽을 반환
    /// filenumber로 인덱스를 구할때 쓰자
    /// </summary>
    public static int GetIndex(List<uint> list, uint data, out bool max)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (data <= list[i])
            {
                // max is true on an exact match or when data exceeds every entry.
                max = data >= list[i];
                return i;
            }
        }
        max = true;
        return list.Count - 1;
    }

}

namespace Math {
	/// <summary>
	/// This is a class, so instances passed around share one x and y.
	/// </summary>
	public class Intvector2  {
        public int x;
        public int y;

        public Intvector2(int _x,int _y) {
            x = _x;
            y = _y;
        }
        public Intvector2() {
            x = 0;
            y = 0;
        }
	}
}
