/*
 * Stage data that also carries remaining turns, starting at 200, through Copy.
 */
using System;
using UnityEngine;

[Serializable]
public class RankStageData : StageData {
    public int lastturn = 200;


    public override void Copy(StageData _data)
    {
        base.Copy(_data);
        lastturn = ((RankStageData)_data).lastturn;
    }
}
