/*
 * Upgrade panel that, every frame, redraws skill and status levels and costs, and shows each
 * upgrade button only when that upgrade can be bought. Its click handlers recheck the same
 * condition before spending. The delete, change and shuffle skills cost one rank point per level
 * and stop at MaxSkillLevel. ATK, GOLD and LUCK cost gold taken from GetUpgradeMoney of the
 * current level, with no cap in this code. All values are read from and written to the shared
 * DataSaveClass.dataclass.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIState : MonoBehaviour
{
    /// <summary>
    /// A skill level of 33 hides that skill's button and blocks its LevelUP call.
    /// </summary>
    const int MaxSkillLevel = 33;

    [Header("Skill")]
    #region  Skill

    /// <summary>
    /// 업그레이드 - deletleve
    /// </summary>
    public Text deleteleveltext;
    /// <summary>
    /// 업그레이드 - changeleve
    /// </summary>
    public Text changeleveltext;
    /// <summary>
    /// 업그레이드 - shuffleleve
    /// </summary>
    public Text shuffleleveltext;
    /// <summary>
    /// RankPoint로 업그레이드
    /// </summary>
    public GameObject deleteUpgrageBtn;
    /// <summary>
    /// RankPoint로 업그레이드
    /// </summary>
    public GameObject changeUpgrageBtn;
    /// <summary>
    /// RankPoint로 업그레이드
    /// </summary>
    public GameObject shuffleUpgrageBtn;
    #endregion

    [Header("Status")]
    #region Status
    /// <summary>
    /// 업그레이드 - ATK [%]설명
    /// </summary>
    public Text atkleveltext;
    /// <summary>
    /// 업그레이드 - GOLD [%]설명
    /// </summary>
    public Text goldleveltext;
    /// <summary>     
    /// 업그레이드 - LUCK [%]설명
    /// </summary> 
    public Text luckleveltext;

    /// <summary>
    /// ATK 돈으로 업그레이드 해야할 수치
    /// </summary>
    public Text atkmoneytext;
    /// <summary>
    /// GOLD 돈으로 업그레이드 해야할 수치
    /// </summary>
    public Text goldmoneytext;
    /// <summary>
    /// LUCK 돈으로 업그레이드 해야할 수치
    /// </summary>
    public Text luckmoneytext;
    public GameObject atkUpgrageBtn;
    public GameObject goldUpgrageBtn;
    public GameObject luckUpgrageBtn;
    /// <summary>
    /// 업그레이드 창에서 보여지는 퍼센트 문자
    /// </summary>
    public Text showtext;
    #endregion



    private void Update()
    {
        // These labels are rebuilt every frame, even when their values have not changed.
        deleteleveltext.text = HUM_StringControl.Func.PlusStrings(new string[] {"[", DataSaveClass.dataclass.DeleteUp.ToString() , "]" });
        changeleveltext.text = HUM_StringControl.Func.PlusStrings(new string[] { "[", DataSaveClass.dataclass.ChangeUp.ToString(), "]" });
        shuffleleveltext.text = HUM_StringControl.Func.PlusStrings(new string[] { "[", DataSaveClass.dataclass.ShuffleUp.ToString(), "]" });
        // With no rank points, all three skill buttons hide whatever their level; otherwise each
        // one shows while its level is under the cap.
        if (DataSaveClass.dataclass.RankPoint > 0)
        {
            // Below 33 the button shows, and at 33 it hides, matching the cap check in
            // LevelUPDelete.
            if (DataSaveClass.dataclass.DeleteUp < MaxSkillLevel)
                deleteUpgrageBtn.SetActive(true);
            else
                deleteUpgrageBtn.SetActive(false);

            if (DataSaveClass.dataclass.ChangeUp < MaxSkillLevel)
                changeUpgrageBtn.SetActive(true);
            else
                changeUpgrageBtn.SetActive(false);

            if (DataSaveClass.dataclass.ShuffleUp < MaxSkillLevel)
                shuffleUpgrageBtn.SetActive(true);
            else
                shuffleUpgrageBtn.SetActive(false);
        }
        else 
        {
            deleteUpgrageBtn.SetActive(false);
            changeUpgrageBtn.SetActive(false);
            shuffleUpgrageBtn.SetActive(false);
        }

        // Status levels appear in brackets, for example [12].
        atkleveltext.text = HUM_StringControl.Func.PlusStrings(new string[] { "[",DataSaveClass.dataclass.AtkUp.ToString(), "]" });
        goldleveltext.text = HUM_StringControl.Func.PlusStrings(new string[] {"[",DataSaveClass.dataclass.GoldUp.ToString(), "]" });
        luckleveltext.text = HUM_StringControl.Func.PlusStrings(new string[] {"[",DataSaveClass.dataclass.LuckUp.ToString(),"]" });

        // The cost depends only on the current level, so the label shows the price of the next
        // step.
        atkmoneytext.text = HUM_StringControl.Func.PlusStrings(new string[] {DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.AtkUp).ToString("#,##0"), "G" });
        goldmoneytext.text = HUM_StringControl.Func.PlusStrings(new string[] { DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.GoldUp).ToString("#,##0"), "G" });
        luckmoneytext.text = HUM_StringControl.Func.PlusStrings(new string[] {DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.LuckUp).ToString("#,##0"), "G" });

        // A button also shows when the cost equals the gold exactly, matching the <= test in the
        // LevelUP methods.
        if (DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.AtkUp) <= DataSaveClass.dataclass.Gold)
            atkUpgrageBtn.SetActive(true);
        else
            atkUpgrageBtn.SetActive(false);

        if (DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.GoldUp) <= DataSaveClass.dataclass.Gold)
            goldUpgrageBtn.SetActive(true);
        else
            goldUpgrageBtn.SetActive(false);

        if (DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.LuckUp) <= DataSaveClass.dataclass.Gold)
            luckUpgrageBtn.SetActive(true);
        else
            luckUpgrageBtn.SetActive(false);

        // ATK and GOLD levels are shown as whole percents and LUCK as tenths: LuckUp 15 shows LUCK
        // 1.5%.
        showtext.text = HUM_StringControl.Func.PlusStrings(new string[] { "ATK ",DataSaveClass.dataclass.AtkUp.ToString(), "% GOLD ",DataSaveClass.dataclass.GoldUp.ToString(), "% LUCK ",(DataSaveClass.dataclass.LuckUp/10.0f).ToString(), "%" });

    }
    /// <summary>
    /// Rechecks the points and the cap instead of relying on the button's visibility, so a call
    /// cannot push RankPoint below zero or raise a level already at 33.
    /// </summary>
    public void LevelUPDelete()
    {
        if (DataSaveClass.dataclass.RankPoint > 0 && DataSaveClass.dataclass.DeleteUp < MaxSkillLevel)
        {
            DataSaveClass.dataclass.RankPoint--;
            DataSaveClass.dataclass.DeleteUp++;
        }
    }
    public void LevelUPChange()
    {
        if (DataSaveClass.dataclass.RankPoint > 0 && DataSaveClass.dataclass.ChangeUp < MaxSkillLevel)
        {
            DataSaveClass.dataclass.RankPoint--;
            DataSaveClass.dataclass.ChangeUp++;
        }
    }
    public void LevelUPSHuffle()
    {
        if (DataSaveClass.dataclass.RankPoint > 0 && DataSaveClass.dataclass.ShuffleUp < MaxSkillLevel)
        {
            DataSaveClass.dataclass.RankPoint--;
            DataSaveClass.dataclass.ShuffleUp++;
        }
    }
    /// <summary>
    /// Spends the cost of the current level, then raises that level: with 500 gold and a cost of
    /// 300 at level 4, gold becomes 200 and AtkUp becomes 5.
    /// </summary>
    public void LevelUPATK()
    {
        if (DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.AtkUp) <= DataSaveClass.dataclass.Gold)
        {
            // The cost is taken before the level rises; swapping these two lines would charge the
            // next level's price.
            DataSaveClass.dataclass.Gold -= DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.AtkUp);
            DataSaveClass.dataclass.AtkUp++;
        }
    }
    /// <summary>
    /// GOLD follows the same flow: the gold is checked against GetUpgradeMoney(GoldUp) and charged
    /// before the level rises.
    /// </summary>
    public void LevelUPGold()
    {
        if (DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.GoldUp) <= DataSaveClass.dataclass.Gold)
        {
            DataSaveClass.dataclass.Gold -= DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.GoldUp);
            DataSaveClass.dataclass.GoldUp++;
        }
    }
    /// <summary>
    /// LUCK follows the same rule, and each LuckUp step adds one tenth of a percent to the LUCK
    /// value shown.
    /// </summary>
    public void LevelUPLuck()
    {
        if (DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.LuckUp) <= DataSaveClass.dataclass.Gold)
        {
            DataSaveClass.dataclass.Gold -= DataSaveClass.dataclass.GetUpgradeMoney(DataSaveClass.dataclass.LuckUp);
            DataSaveClass.dataclass.LuckUp++;
        }
    }
}
