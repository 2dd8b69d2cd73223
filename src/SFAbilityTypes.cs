/// <summary>
/// The eight abilities of the upgrade wheel, in wheel order; saves store the int value.
/// </summary>
public enum SFAbilityTypes
{
    IncreaseMaxHealth,
    IncreaseInitialHealth,
    CollectiblesMagnet,
    MovementEfficiency,
    HighJump,
    MovementSpeed,
    SmashJumpHeight,
    EnemyCollectibles,
}
