/// <summary>
/// 스와이프로 들어오는 보드 방향
/// </summary>
public enum InputState
{
    Left,
    Right,
    Up,
    Down
}
