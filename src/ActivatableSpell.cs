/*
 * Castable spell asset holding its scene object, action point cost and cooldown; Activate does
 * nothing here.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Activatable Spells/Activatable Spell")]
public class ActivatableSpell : RawSpell
{
    public GameObject SpellObject;

    public int ActionCost;
    public int Cooldown;
    public virtual void Activate(SpellTargetObject spellTargetObject) { }
}
