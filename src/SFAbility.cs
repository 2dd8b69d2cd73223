/*
 * Models one upgradable ability as a lock flag plus a zero-based index into a table of per-level
 * entries, where -1 stands for locked with no level. UnLock moves to level 0, LevelUp advances one
 * step while unlocked and below the last index, and ReLock returns to -1. Modifiers and costs are
 * cumulative sums over levels 0 through the current one. GetStorable and RestoreFromStorable
 * round-trip that index as an integer string, and the restore derives the lock flag from it.
 */
using System;
using UnityEngine;

public class SFAbility
{
    private readonly SFAbilityTypes _type;
    private readonly string _name;
    private readonly Color _color;

    private readonly SFAbilityRepresentationLevel[] _levels;
    private bool _locked;
    /// <summary>
    /// Stays -1 while locked and is otherwise a valid index into _levels.
    /// </summary>
    private int _currentLevel;

    public SFAbility(SFAbilityTypes type, string name, Color color, SFAbilityRepresentationLevel[] levels)
    {
        _currentLevel = -1;
        _locked = true;
        _type = type;
        _name = name;
        _color = color;
        _levels = levels;
    }

    public SFAbilityTypes GetType()
    {
        return _type;
    }

    /// <summary>
    /// The log shows levels one-based, so level index 0 of 3 prints as 1 / 3.
    /// </summary>
    public virtual bool LevelUp()
    {
        if (!CanLevelUp())
        {
            SFDebug.Log("Ability : " + GetName() + " can not level up. Current level : " + (_currentLevel + 1) +
                        " / " + _levels.Length);
            return false;
        }
        _currentLevel++;

        SFDebug.Log("Ability : " + GetName() + " new level : " + (_currentLevel + 1) + " / " + _levels.Length);
        return true;
    }

    public bool CanLevelUp()
    {
        if (IsLocked())
        {
            return false;
        }

        // With 3 levels, indices 0 and 1 can advance but index 2 cannot; a locked ability fails
        // earlier.
        var canLevelUp = GetCurrentLevel() < _levels.Length - 1;

        return canLevelUp;
    }

    public int GetCurrentLevel()
    {
        return _currentLevel;
    }

    public bool HasMaxLevel()
    {
        return GetCurrentLevel() >= _levels.Length - 1;
    }

    public float GetCurrentLevelAbilityModifier()
    {
        if (IsLocked())
        {
            return 0f;
        }

        var modifier = 0f;
        // Sums every level up to the current one, so modifiers 5, 3, 2 at level index 1 give 8.
        for (int i = 0; i <= _currentLevel; i++)
        {
            modifier += _levels[i].LevelAbilityModifier;
        }

        return modifier;
    }

    public float GetLevelAbilityModifier(int level)
    {
        if (IsLocked())
        {
            return 0f;
        }

        if (level < 0 || level >= _levels.Length)
        {
            return 0f;
        }

        var modifier = 0f;
        for (int i = 0; i <= level; i++)
        {
            modifier += _levels[i].LevelAbilityModifier;
        }

        return modifier;
    }

    public int GetCurrentCost()
    {
        if (IsLocked())
        {
            return 0;
        }

        var cost = 0;
        for (int i = 0; i <= _currentLevel; i++)
        {
            cost += GetLevelCost(i);
        }

        return cost;
    }

    /// <summary>
    /// Returns the cost of that single level rather than a running total, or -1 when the index is
    /// outside the table.
    /// </summary>
    public int GetLevelCost(int newLevel)
    {
        if (newLevel < 0 || newLevel >= _levels.Length)
        {
            return -1;
        }

        return _levels[newLevel].LevelUpCost;
    }

    public Color GetColor()
    {
        return _color;
    }

    /// <summary>
    /// While locked this shows the first level, at the top level it shows the current one, and
    /// otherwise it shows the next level, the one an upgrade would give.
    /// </summary>
    public string GetCurrentLevelDescription()
    {
        if (GetCurrentLevel() == -1)
        {
            return _levels[0].Description;
        }

        if (HasMaxLevel())
        {
            return _levels[GetCurrentLevel()].Description;
        }

        return _levels[GetCurrentLevel() + 1].Description;
    }

    public string GetName()
    {
        return _name;
    }

    public bool IsLocked()
    {
        return _locked;
    }

    public virtual void UnLock()
    {
        if (!IsLocked())
        {
            return;
        }

        _currentLevel = 0;
        _locked = false;

        SFDebug.Log("Ability : " + GetName() + " has been unlocked. Level : " + (_currentLevel + 1));
    }

    public void ReLock()
    {
        _currentLevel = -1;
        _locked = true;

        SFDebug.Log("Ability : " + GetName() + " has been relocked.");
    }

    public bool RestoreFromStorable(string storableData)
    {
        if (storableData == null)
        {
            SFDebug.LogError("NULL DATA");
            return false;
        }

        try
        {
            // A parse failure leaves the level unchanged, because int.Parse throws before the
            // assignment. A level past the level count, as from a longer level table, is restored
            // as the top level.
            _currentLevel = Mathf.Clamp(int.Parse(storableData), -1, _levels.Length - 1);
        }
        catch (Exception)
        {
            SFDebug.LogError("Invalid data : " + storableData);
            return false;
        }

        // A restored -1 relocks the ability and any other clamped value unlocks it, so the flag
        // always agrees with the level.
        _locked = _currentLevel == -1;

        return true;
    }

    /// <summary>
    /// A locked ability is stored as "-1".
    /// </summary>
    public string GetStorable()
    {
        return _currentLevel.ToString();
    }

    internal int GetLevels()
    {
        return _levels.Length;
    }
}
