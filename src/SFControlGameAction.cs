/// <summary>
/// Game actions that an input device maps to keys or axes.
/// </summary>
public enum SFControlGameAction
{
    MoveLeft,
    MoveRight,
    MoveUp,
    MoveDown,
    JumpConfirm,
    Smash,
    ChangeGameState,
    BackDeselect,
    ShowUpgradesAndSkinsWindow,
    UpgradeAbility,
}
