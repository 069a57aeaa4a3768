/*
 * Castable spell asset that also carries combat values and a range.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Activatable Spells/DealValue Spell")]
public class DealValueSpell : ActivatableSpell
{

    public SpellCombatObject spellCombatObject;
    
    public int range;
    
}
