/*
 * Shows and toggles the saved BGM and SFX flags with a switch knob that sits at x 27 when on and x
 * -27 when off.
 */
using UnityEngine;


public class UISound : MonoBehaviour
{
    public GameObject BGMCircleObj;
    public GameObject SFXCircleObj;


    /// <summary>
    /// Resyncs both knobs to the saved flags each time the panel is shown.
    /// </summary>
    private void OnEnable()
    {
        if (DataSaveClass.dataclass.BGMSound)
            BGMCircleObj.transform.localPosition = new Vector3(27, 9.5f);
        else
            BGMCircleObj.transform.localPosition = new Vector3(-27, 9.5f);

        if (DataSaveClass.dataclass.SFXSound)
            SFXCircleObj.transform.localPosition = new Vector3(27, 9.5f);
        else
            SFXCircleObj.transform.localPosition = new Vector3(-27, 9.5f);
    }


    /// <summary>
    /// Flips the flag first, then moves the knob to match the new value; the same coordinates
    /// appear in each method and must change together.
    /// </summary>
    public void BtnBGMSound()
    {
        DataSaveClass.dataclass.BGMSound = !DataSaveClass.dataclass.BGMSound;
        if (DataSaveClass.dataclass.BGMSound)
            BGMCircleObj.transform.localPosition = new Vector3(27, 9.5f);
        else
            BGMCircleObj.transform.localPosition = new Vector3(-27, 9.5f);
    }
    public void BtnSFXSound()
    {
        DataSaveClass.dataclass.SFXSound = !DataSaveClass.dataclass.SFXSound;
        if (DataSaveClass.dataclass.SFXSound)
            SFXCircleObj.transform.localPosition = new Vector3(27, 9.5f);
        else
            SFXCircleObj.transform.localPosition = new Vector3(-27, 9.5f);
    }
}
