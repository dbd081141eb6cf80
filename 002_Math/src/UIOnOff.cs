/*
 * Shows exactly one of two objects, On when the flag is true and Off otherwise.
 */
using UnityEngine;

public class UIOnOff : MonoBehaviour
{
    public GameObject On;
    public GameObject Off;

    public void Setting(bool flag) 
    {
        if (flag)
        {
            On.SetActive(true);
            Off.SetActive(false);
        }
        else
        {
            Off.SetActive(true);
            On.SetActive(false);
        }
    }
}
