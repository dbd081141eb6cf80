/*
 * HUD variant that shows score and best score from rank-mode stage data.
 */
using UnityEngine;

public class UIShowRankPlayerData : UIShowPlayerData
{
    public override StageData GetStageData => DataSaveClass.dataclass.rankstagedata;

}
