/// <summary>
/// 지금 쓰고 있는 스킬
/// </summary>
public enum SkillState
{
    None,
    Delete,
    Change,
    Shuffle,
    Back
}
