/*
 * Opens the power-up menu at start and fills its cards with randomly picked spells, each paired
 * with a level by the spell bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpManager : MonoBehaviour
{
    public GameObject PowerUpMenu;

    public Transform CanvasParent;

    [SerializeField] private SpellbarManager SpellbarManager;

    // Start is called before the first frame update
    private void Start()
    {
        ShowPowerUps();
    }

    public void ShowPowerUps()
    {
        PowerUpMenu.SetActive(true);
        List<PowerUp> powerUpChildren = PowerUpMenu.GetComponent<PowerUpMenu>().PowerUpList;

        List<RawSpell> allSpellsChosen = SpellAccessor.Instance.GetRandomSpells();
        List<Spell_And_Lvl> spell_And_Lvls = SpellbarManager.ShowPossibleUpgradeSpell(allSpellsChosen);
        
        // The menu needs at least as many cards, and the spell bar must return at least as many
        // pairs, as there are chosen spells (three by default), or the indexing fails.
        for (int i = 0; i < allSpellsChosen.Count; i++)
        {
            powerUpChildren[i].ShowPowerUp(spell_And_Lvls[i]);
        }
    }
}
