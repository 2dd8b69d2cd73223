/// <summary>
/// Picks the wrapper that SFNavigationScreen builds for an item.
/// </summary>
public enum SFSelectableObjectType
{
    Default,
    LevelButton,
    Slider,
    Ability,
    Skin,
    Language,
    Tutorial,
    Focusable,
    SelectedSkin,
    Crystal,
    Toggle,
    DropDown,
}
