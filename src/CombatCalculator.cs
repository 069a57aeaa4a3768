using UnityEngine;

/// <summary>
/// Combat calculator that rolls for damage
/// Needs damage as a number int (1-2 1-4 or so)
/// needs hit % as a int between (0,100) use to roll if damage is applied and is random between
/// </summary>
public static class CombatCalculator
{
    /// <summary>
    /// Returns 0 on a miss, otherwise a roll within the spell's value range.
    /// </summary>
    public static int CombatEffect(SpellCombatObject spellCombatObject)
    {
        if (DoIHit(spellCombatObject.HitChance))
            return DealValue(spellCombatObject.Values);

        return 0;
    }

    static bool DoIHit(int hitChance)
    {
        // The integer roll is 0 to 99, so a hitChance of 30 hits 30 rolls in 100; 0 never hits,
        // 100 or more always hits.
        if (Random.Range(0, 100) < hitChance)
        {
            return true;
        }
        return false;
    }

    public static bool RollDie(int hitChance){
        return DoIHit(hitChance);
    }

    static int DealValue(Vector2Int values){
        // The integer maximum is exclusive, hence y + 1: values (1,4) yield 1 to 4.
        return Random.Range(values.x, values.y + 1);
    }

}
