/*
 * A passive ability whose value is its cumulative level modifier.
 */
using UnityEngine;

public class SFAbilityEffect : SFAbility
{
    public SFAbilityEffect(SFAbilityTypes type, string name, Color color, SFAbilityRepresentationLevel[] levels)
        : base(type, name, color, levels)
    {
    }
}
