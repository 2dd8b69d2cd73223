/*
 * Gives an ability a per-round use counter whose capacity is the cumulative level modifier
 * truncated to an int. The counter is refilled on unlock, on a successful level up and on Reset,
 * and Consume counts it down to zero.
 */
using UnityEngine;

public class SFAbilityConsumable : SFAbility
{
    private int _initialValue;
    private int _currentValue;

    public SFAbilityConsumable(SFAbilityTypes type, string name, Color color,
        SFAbilityRepresentationLevel[] levels)
        : base(type, name, color, levels)
    {
    }

    public override void UnLock()
    {
        base.UnLock();

        // The cast truncates, so a modifier of 2.9 allows 2 uses.
        _currentValue = (int) this.GetCurrentLevelAbilityModifier();
        SFDebug.Log("Ability : " + GetName() + " was unlocked. Consumable initial value : " + _currentValue);
    }

    public override bool LevelUp()
    {
        var levelUp = base.LevelUp();

        if (levelUp)
        {
            _currentValue = (int) this.GetCurrentLevelAbilityModifier();
        }

        return levelUp;
    }

    public void Reset()
    {
        // The logged value is the count before the refill.
        SFDebug.Log("Ability : " + GetName() + " was reseted. Consumable initial value : " + _currentValue);

        _currentValue = (int) this.GetCurrentLevelAbilityModifier();
    }

    public bool Consume()
    {
        if (IsLocked())
        {
            SFDebug.LogWarning("Ability : " + GetName() + " is locked.");
            return false;
        }

        // Once the counter reaches 0, every use is refused until the next refill.
        if (_currentValue == 0)
        {
            SFDebug.LogWarning("Ability : " + GetName() + " is totally consumed in this round.");
            return false;
        }

        _currentValue--;

        return true;
    }
}
