/// <summary>
/// Lists named values for game-state, loader, ability, movement, boss and controller-connection
/// changes; values count up from zero in declaration order, so inserting or reordering members
/// renumbers every later one.
/// </summary>
public enum SFEventTypes
{
    OnGameStateChanged,
    LoaderEnabled,
    LoaderDisabled,
    CollectiblesSpawned,
    AbilityClicked,
    AbilityDragged,
    AbilityReleased,
    CenterGooPressed,
    CrystalPressed,
    AbilityUpdated,
    AbilityUpdateFailed,
    AbilityReseted,
    AbilityUpgradeRequest,
    AbilityResetRequest,
    MovementStarted,
    MovementEnded,
    BossEnabled,
    BossLifeUpdated,
    BossDisabled,
    GameControllerConnectionStateChanged
}
