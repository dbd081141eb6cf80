/*
 * Holds a six-by-six monster grid in two forms: ArrayLayout keeps live MonsterBase and tile
 * objects per row, and SaveArray keeps serializable SaveMonster cells, each built from a monster
 * through the explicit cast.
 */
using UnityEngine;

[System.Serializable]
public class SaveMonster
{
    public int level;
    public bool Rank;

    public static explicit operator SaveMonster(MonsterBase mon)
    {
        if (mon == null)
            return null;
        var temp = new SaveMonster();
        // This is an exact type match, so a subclass of RankMonster is not flagged as Rank.
        if (mon.GetType() == typeof(RankMonster))
            temp.Rank = true;
        temp.level = mon.level;
        return temp;
    }
}
[System.Serializable]
public class SaveArray
{
    [System.Serializable]
    public class rowSaveData
    {
        /// <summary>
        /// 몬스터 칸 데이터
        /// </summary>
        public SaveMonster[] monsters = new SaveMonster[ArrayLayout.count];
    }
    /// <summary>
    /// Allocates six row slots, but each slot stays null until a rowSaveData is assigned to it.
    /// </summary>
    public rowSaveData[] rows = new rowSaveData[ArrayLayout.count];
}
[System.Serializable]
public class ArrayLayout
{
    [System.Serializable]
    public struct rowData
    {
        /// <summary>
        /// 몬스터 오브젝트들
        /// </summary>
        public MonsterBase[] monster;
        /// <summary>
        /// 타일 오브젝트들
        /// </summary>
        public GameObject[] tiles;
        //열 활성화 여부
        public bool[] row;
    }
    public const int count = 6;
    /// <summary>
    /// 행에 대한 정보
    /// </summary>
    public rowData[] rows = new rowData[count];
}
