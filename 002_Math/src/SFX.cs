/// <summary>
/// SoundManager가 재생하는 효과음
/// </summary>
public enum SFX
{
    Swap,
    OPEN,
    CLOSE
}
