/// <summary>
/// Spell asset whose subclasses apply their effect through Activate, given a target object.
/// </summary>
public abstract class PassiveSpell : RawSpell
{
    public abstract void Activate(SpellTargetObject spellTargetObject);
}
