using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// image의 sprite를 frames 순서대로 바꿔주는 애니메이션
/// </summary>
public class ChangeUIAnimation : MonoBehaviour
{
    public Image image;
    public Sprite[] frames;
    /// <summary>
    /// Seconds each frame shows.
    /// </summary>
    public float frametime = 0.1f;
    float time;
    int index;

    /// <summary>
    /// Loops only while enabled, so a script that plays its own frames disables it first.
    /// </summary>
    void Update()
    {
        if (frames.Length == 0) return;
        time += Time.deltaTime;
        if (time < frametime) return;
        time = 0f;
        index = (index + 1) % frames.Length;
        image.sprite = frames[index];
    }
}
