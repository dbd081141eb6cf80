/*
 * HUD variant that shows score and best score from endless-mode stage data.
 */
using UnityEngine;

public class UIShowEndlessPlayerData : UIShowPlayerData
{
    public override StageData GetStageData => DataSaveClass.dataclass.endlessstagedata;
}
