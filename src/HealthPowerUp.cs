/*
 * Passive power-up that raises the caster's maximum health by its Health amount when activated.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Passive Spells/Health Power Up")]
public class HealthPowerUp: PassiveSpell
{
    public int Health;

    public override void Activate(SpellTargetObject spellTargetObject)
    {
        // The caster must carry a PlayerManager whose MyHealth has been set.
        PlayerManager playerManager = spellTargetObject.TheOneWhoCastTheSpell.gameObject.GetComponent<PlayerManager>();
        playerManager.MyHealth.ChangeMaxHp(Health);
        
    }
}
