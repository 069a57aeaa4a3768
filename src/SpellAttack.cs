/*
 * Networked spell object that acts on a cast in one of two ways: it starts at the caster and flies
 * to the clicked point, or it appears on the clicked target. While its trigger overlaps an object
 * tagged tagToHit, the state authority applies its side effect and turns off the collider. It then
 * schedules its own destruction and heals players or damages enemies, using the DealValueSpell
 * values raised by spell level. Spell_And_Lvl pairs a spell asset with a level for the power-up
 * menu.
 */
using Fusion;
using UnityEngine;
using UnityEngine.Serialization;
using Vector2 = UnityEngine.Vector2;

public class SpellAttack : Spell
{
    [SerializeField] private DealValueSpell DealValueSpell;

    private enum SpellEffect{None, Slow, Shock, Burn}
    
    private SpellTargetObject MySpellTargetObject;
    
    [SerializeField] private SpellEffect MySpellEffect;
    [SerializeField] private bool ShouldItMove;

    [SerializeField] private string tagToHit;
    
    public override void Activate(SpellTargetObject _spellTargetObject)
    {
        Debug.Log("Casting spell");
        MySpellTargetObject = _spellTargetObject;
        Vector2 _clickedPos = MySpellTargetObject.ClickedPos;

        if (ShouldItMove)
        {
            // A moving spell starts at the caster and travels to ClickedPos, which is either the
            // hit object's position or the raw mouse point.
            transform.position = MySpellTargetObject.TheOneWhoCastTheSpell.transform.position;
            GetComponent<MoveGameObject>().MoveTarget(transform, _clickedPos);
        }
        else
        {
            // A non-moving spell needs PlayerTarget, which only a click on a collider sets.
            transform.position = MySpellTargetObject.PlayerTarget.transform.position;
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Only the state authority applies hits; other peers just see the object.
        if (!HasStateAuthority) return;
        
        if (other.gameObject.tag == tagToHit)
        {
            Health hp = other.GetComponent<Health>();
            // HitTarget runs first and turns off the collider, ending further contact, while the
            // heal or damage below still applies for this contact; the hit object must carry
            // Health.
            HitTarget(hp);

            // tagToHit picks the outcome: Player heals, Enemy damages, and any other tag gets only
            // the side effect.
            switch (tagToHit)
            {
                case "Player":
                    hp.OnHealRpc(CombatCalculator.CombatEffect(CalculateLvlOfSpell()));
                    break;
                case "Enemy":
                    hp.OnAttackRpc(CombatCalculator.CombatEffect(CalculateLvlOfSpell()));
                    break;
            }
        }
    }

    private void HitTarget(Health hp)
    {
        gameObject.GetComponent<Collider2D>().enabled = false;
        // The spell object removes itself 0.2 seconds after the hit.
        gameObject.GetComponent<DestroyAfterInterval>().DestroyAfterGivenInterval(.2f);
        DoEffect(hp);
    }

    /// <summary>
    /// Both bounds get 2 × clamp(Lvl−1, 0, 90). For example, Lvl 3 adds 4, Lvl 2 adds 2 and Lvl 1 adds none.
    /// </summary>
    private SpellCombatObject CalculateLvlOfSpell()
    {
        SpellCombatObject spell = DealValueSpell.spellCombatObject;
        int i = Mathf.Clamp(DealValueSpell.Lvl -1, 0, 90) * 2;
        spell.Values = new Vector2Int(spell.Values.x + i, spell.Values.y + i);
        return spell;
    }

    private void DoEffect(Health target)
    {
        switch (MySpellEffect)
        {
            case SpellEffect.None:
                Debug.Log("No effect");
                break;
            case SpellEffect.Slow:
                // Slow takes 2 movement and Shock takes 1 action point, each through the target's
                // PlayerManager; Burn only logs.
                target.gameObject.GetComponent<PlayerManager>().MovementManager.DecreaseMovement(2);
                Debug.Log("Slow effect");
                break;
            case SpellEffect.Shock:
                target.gameObject.GetComponent<PlayerManager>().ActionPointManager.TakePoints(1);
                Debug.Log("Shock effect");
                break;
            case SpellEffect.Burn:
                Debug.Log("Burn effect");
                break;
        }
    }
}


/// <summary>
/// Pairs a spell asset with a level for display; PowerUp shows "lvl-1 -&gt; lvl" when lvl is above
/// 1.
/// </summary>
public struct Spell_And_Lvl
{
    public RawSpell spell;
    public int lvl;

    public Spell_And_Lvl(RawSpell _spell, int _lvl)
    {
        spell = _spell;
        lvl = _lvl;
    }
}
