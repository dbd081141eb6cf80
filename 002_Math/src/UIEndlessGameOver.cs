/*
 * Game-over popup that reads score and gold from the endless-mode stage data.
 */
using UnityEngine;

public class UIEndlessGameOver : UIGameOver
{
    public override StageData GetStageData => DataSaveClass.dataclass.endlessstagedata;
}
