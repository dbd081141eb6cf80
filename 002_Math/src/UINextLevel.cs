/*
 * Shows the rank-clear popup one above the stored rank: RankStage 4 displays RANK 5 CLEAR.
 */
using UnityEngine;
using UnityEngine.UI;
public class UINextLevel : MonoBehaviour
{
    public Text ranktext;
    public void Open()
    {
        ranktext.text = "RANK " + (DataSaveClass.dataclass.RankStage+1) + " CLEAR";
        gameObject.SetActive(true);
    }
}
