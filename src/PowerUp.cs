/*
 * One card in the power-up menu. ShowPowerUp fills the icon, name, description and level text from
 * a spell and its level, and remembers the spell. SelectPowerUp applies that spell. A passive
 * spell is activated at once on the object tagged Player. An activatable spell is handed to the
 * spell bar to be added or upgraded.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerUp : MonoBehaviour
{
    private RawSpell Spell;
    
    [SerializeField] private Image SpellIcon;
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI Description;
    [SerializeField] private TextMeshProUGUI Lvl;

    public void ShowPowerUp(Spell_And_Lvl spell_And_lvl)
    {
        Spell = spell_And_lvl.spell;
        Name.text = spell_And_lvl.spell.Name;
        Description.text = spell_And_lvl.spell.Description;
        // Levels above 1 show an upgrade step, so lvl 3 gives "Lvl 2 -> 3"; lvl 1 or lower shows
        // only its own value.
        Lvl.text = spell_And_lvl.lvl > 1 ? "Lvl " + (spell_And_lvl.lvl - 1) + " -> " + spell_And_lvl.lvl : "Lvl " + spell_And_lvl.lvl;
        SpellIcon.sprite = spell_And_lvl.spell.Image;
    }

    public void SelectPowerUp()
    {
        // Nothing happens before ShowPowerUp has set Spell, and a spell that matches neither
        // branch below is ignored.
        if (Spell != null)
        {
            if (Spell.GetType().IsSubclassOf(typeof(PassiveSpell)))
            {
                ((PassiveSpell) Spell).Activate(new SpellTargetObject { TheOneWhoCastTheSpell = GameObject.FindGameObjectWithTag("Player") });
            }
            else if(Spell.GetType().IsSubclassOf(typeof(ActivatableSpell)))
            {
                GameObject.FindGameObjectWithTag("SpellBar").GetComponent<SpellbarManager>().AddSpell((ActivatableSpell) Spell);
                Debug.Log("Adding or upgrading spell in spell bar");
            }
        }
    }
}
