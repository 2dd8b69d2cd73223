/*
 * A singleton that builds the ability set from SFAbilityRepresentation children of the "Abilities"
 * resource prefab, restores each saved level from KeyValueStorage and listens for upgrade and
 * reset request events. Crystals are never stored here: the remaining count is the map screen's
 * crystal count minus the cumulative cost of every unlocked ability, so relocking an ability gives
 * its crystals back. An upgrade checks the next level's cost against that remainder, changes the
 * ability, broadcasts AbilityUpdated or AbilityUpdateFailed and saves only that ability, under its
 * name. Awake calls Initialize, and later calls return early.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla;
using UnityEngine;

public class SFAbilityManager : SFSingleton<SFAbilityManager>
{
    private const string AbilitiesPrefab = "Abilities";
    /// <summary>
    /// Also set on the failure paths, so a missing or empty prefab is not looked up again.
    /// </summary>
    private bool _initiliazed;

    private bool _enabled;

    /// <summary>
    /// Keyed by the int value of the ability type, so iteration follows type order.
    /// </summary>
    private SortedDictionary<int, SFAbility> _abilities = new SortedDictionary<int, SFAbility>();

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Refills every consumable ability each time a scene loads.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        foreach (var ability in _abilities)
        {
            var value = ability.Value;
            if (!(value is SFAbilityConsumable))
            {
                continue;
            }

            var consumableAbility = (SFAbilityConsumable) value;
            consumableAbility.Reset();
        }
    }

    public void Initialize()
    {
        if (_initiliazed)
        {
            SFDebug.Log("Already initialized");
            return;
        }

        var abilitiesPrefab = Resources.Load(AbilitiesPrefab, typeof (GameObject)) as GameObject;
        if (abilitiesPrefab == null)
        {
            SFDebug.LogError("Abilities prefab : " + AbilitiesPrefab + " could not be found");
            _initiliazed = true;
            _enabled = false;
            return;
        }

        // The true argument also includes abilities on inactive children.
        SFAbilityRepresentation[] abilities = abilitiesPrefab.GetComponentsInChildren<SFAbilityRepresentation>(true);

        if (abilities == null || abilities.Length == 0)
        {
            SFDebug.LogError("Abilities prefab : " + AbilitiesPrefab + " contains no abilities");
            _initiliazed = true;
            _enabled = false;
            return;
        }

        foreach (var abilityRepresentation in abilities)
        {
            // Only the listed types get an entry; any other type is skipped, and a second
            // representation of the same type replaces the first.
            switch (abilityRepresentation.Type)
            {
                case SFAbilityTypes.IncreaseMaxHealth:
                case SFAbilityTypes.IncreaseInitialHealth:
                case SFAbilityTypes.CollectiblesMagnet:
                case SFAbilityTypes.MovementEfficiency:
                case SFAbilityTypes.HighJump:
                case SFAbilityTypes.MovementSpeed:
                case SFAbilityTypes.SmashJumpHeight:
                case SFAbilityTypes.EnemyCollectibles:
                    var effect = new SFAbilityEffect(abilityRepresentation.Type, abilityRepresentation.Name,
                        abilityRepresentation.AbilityColor, abilityRepresentation.Levels);
                    _abilities[(int) abilityRepresentation.Type] = effect;
                    break;
            }
        }

        // Runs after the dictionary is filled, because restoring walks its entries.
        RestoreAbilities();

        SFEventDelegator.MarkAsPermanent(SFEventTypes.AbilityUpgradeRequest);
        SFEventDelegator.MarkAsPermanent(SFEventTypes.AbilityResetRequest);

        SFEventDelegator.AddListener<SFAbilityTypes>(SFEventTypes.AbilityUpgradeRequest, OnAbilityUpgradeRequest);
        SFEventDelegator.AddListener<SFAbilityTypes>(SFEventTypes.AbilityResetRequest, OnAbilityResetRequest);

        _initiliazed = true;
        _enabled = true;
    }

    private void OnAbilityUpgradeRequest(SFAbilityTypes abilityType)
    {
        var ability = GetAbility(abilityType);
        if (ability == null)
        {
            SFDebug.LogError("Can not find ability : " + abilityType);
            return;
        }

        // A locked ability is bought, that is unlocked at level 0, and an unlocked one is levelled
        // up.
        if (ability.IsLocked())
        {
            BuyAbility(ability);
        }
        else
        {
            LevelupAbility(ability);
        }
    }

    public bool BuyAbility(SFAbilityTypes abilityType)
    {
        var ability = GetAbility(abilityType);
        if (ability == null)
        {
            SFDebug.LogError("Can not find ability : " + abilityType);
            return false;
        }

        return BuyAbility(ability);
    }

    public bool BuyAbility(SFAbility ability)
    {
        if (!ability.IsLocked())
        {
            SFDebug.LogError("Ability : " + ability.GetType() + " already unlocked.");
            SFEventDelegator.Broadcast(SFEventTypes.AbilityUpdateFailed, ability);
            return false;
        }

        // Unlocking costs the price of level 0.
        var requiredCrystals = ability.GetLevelCost(0);

        if (!HasEnoughCrystals(requiredCrystals))
        {
            SFEventDelegator.Broadcast(SFEventTypes.AbilityUpdateFailed, ability);
            return false;
        }

        // Once unlocked, the ability's level 0 cost counts in GetSpentCrystals, which is how the
        // crystals get deducted.
        ability.UnLock();

        SFTutorial.ShowTutorial("TutorialLevelUpCongrats",
            ok => { SFTutorial.ShowTutorial("TutorialRemoveCrystal", null, 0.5f, false); }, 1f, false);

        SFEventDelegator.Broadcast(SFEventTypes.AbilityUpdated, ability);

        SaveAbility(ability);
        return true;
    }

    public bool LevelupAbility(SFAbilityTypes abilityType)
    {
        var ability = GetAbility(abilityType);
        if (ability == null)
        {
            SFDebug.LogError("Can not find ability : " + abilityType);
            return false;
        }

        return LevelupAbility(ability);
    }

    public bool LevelupAbility(SFAbility ability)
    {
        if (ability.IsLocked())
        {
            SFDebug.LogError("Ability : " + ability.GetType() + " is locked.");
            SFEventDelegator.Broadcast(SFEventTypes.AbilityUpdateFailed, ability);
            return false;
        }

        // At the top level the next index is out of range, so the cost is -1 and passes the check;
        // LevelUp then returns false and AbilityUpdateFailed is broadcast.
        var requiredCrystals = ability.GetLevelCost(ability.GetCurrentLevel() + 1);

        if (!HasEnoughCrystals(requiredCrystals))
        {
            SFEventDelegator.Broadcast(SFEventTypes.AbilityUpdateFailed, ability);
            return false;
        }

        var leveledUp = ability.LevelUp();

        SFEventDelegator.Broadcast(leveledUp ? SFEventTypes.AbilityUpdated : SFEventTypes.AbilityUpdateFailed, ability);

        if (leveledUp)
        {
            SaveAbility(ability);
        }

        return leveledUp;
    }


    /// <summary>
    /// With 20 crystals and 15 spent, a cost of 6 fails and a cost of 5 passes.
    /// </summary>
    public bool HasEnoughCrystals(int cost)
    {
        return cost <= GetRemainingCrystals();
    }

    public int GetSpentCrystals()
    {
        var sum = 0;
        foreach (var abilityPair in _abilities)
        {
            var ability = abilityPair.Value;
            // Locked abilities cost nothing, since ReLock drops their level to -1.
            if (ability.IsLocked())
            {
                continue;
            }

            sum += ability.GetCurrentCost();
        }

        return sum;
    }

    public int GetRemainingCrystals()
    {
        return SFMapScreen.GetCrystalCount() - GetSpentCrystals();
    }


    /// <summary>
    /// Returns 0 for a missing, locked or non-effect ability, so callers can apply the value
    /// without further checks.
    /// </summary>
    public float GetAbilityEffect(SFAbilityTypes abilityType)
    {
        var ability = GetAbility(abilityType);
        if (ability == null)
        {
            return 0f;
        }

        if (ability.IsLocked())
        {
            return 0f;
        }

        if (!(ability is SFAbilityEffect))
        {
            return 0f;
        }

        var abilityEffect = (SFAbilityEffect) ability;
        return abilityEffect.GetCurrentLevelAbilityModifier();
    }

    public bool ConsumeAbility(SFAbilityTypes abilityType)
    {
        var ability = GetAbility(abilityType);
        if (ability == null)
        {
            SFDebug.LogError("Can not find ability : " + abilityType);
            return false;
        }

        if (ability.IsLocked())
        {
            SFDebug.LogError("Ability : " + abilityType + " is locked.");
            return false;
        }

        var consumable = ability as SFAbilityConsumable;
        if (consumable == null)
        {
            SFDebug.LogError("Ability : " + abilityType + " is not a consumable ability.");
            return false;
        }

        return consumable.Consume();
    }

    public SFAbility GetAbility(SFAbilityTypes abilityType)
    {
        SFAbility ability;
        // Leaves the result null when the type has no entry.
        _abilities.TryGetValue((int) abilityType, out ability);

        return ability;
    }

    public SortedDictionary<int, SFAbility> GetAbilities()
    {
        // Returns the live dictionary itself, so changes made by a caller affect the manager.
        return _abilities;
    }


    public void OnAbilityResetRequest(SFAbilityTypes abilityType)
    {
        var ability = GetAbility(abilityType);
        if (ability == null)
        {
            SFDebug.LogError("Can not find ability : " + abilityType);
            return;
        }

        if (ability.IsLocked())
        {
            SFDebug.LogError("Ability : " + abilityType + " is locked.");
            return;
        }

        // Relocking sets the level to -1, so this ability's cost leaves the spent total and its
        // crystals become available again.
        ability.ReLock();

        SFTutorial.ShowTutorial("TutorialHowToEarnCrystals", null, 1f, false);

        // This broadcast carries no ability, unlike the update events.
        SFEventDelegator.Broadcast(SFEventTypes.AbilityReseted);

        SaveAbility(ability);
    }

    private void RestoreAbilities()
    {
        foreach (var abilityPair in _abilities)
        {
            var ability = abilityPair.Value;
            // Each ability is stored under its display name; a missing or empty value leaves it
            // locked as constructed, and a bad value is logged by RestoreFromStorable and ignored
            // here.
            var storableData = KeyValueStorage.GetValue(ability.GetName());
            if (storableData == null || !storableData.Any())
            {
                continue;
            }

            ability.RestoreFromStorable(storableData);
        }
    }

    private void SaveAbilities()
    {
        foreach (var abilityPair in _abilities)
        {
            var ability = abilityPair.Value;
            SaveAbility(ability);
        }
    }

    private void SaveAbility(SFAbility ability)
    {
        // Writes the level index as text, "-1" when locked.
        KeyValueStorage.SetValue(ability.GetName(), ability.GetStorable());
    }
}
