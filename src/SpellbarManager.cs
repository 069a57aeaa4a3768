/*
 * Manages the player's row of SpellHolder slots. Adding a spell fills the first empty slot, or
 * raises the level when a spell with the same name is already there; removal clears the first slot
 * whose spell matches by name. Both an add into an empty slot and a removal re-clone every slot's
 * spell through UpdateSpellDisplay, so no slot keeps the caller's instance. The class also builds
 * the level list for offered upgrades, locks or unlocks clicks on all slots, and relays a cooldown
 * tick to every slot on all peers.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

public class SpellbarManager : NetworkBehaviour
{
    public List<SpellHolder> spellHolderList;

    public void RemoveSpell(ActivatableSpell activatableSpell)
    {
        bool doIHaveTheSpell = false;
        foreach (ActivatableSpell spell in GetMyListOfSpellsFromSpellBar())
        {
            if(spell.Name == activatableSpell.Name)
            {
                doIHaveTheSpell = true;
                break;
            }
        }
        if (!doIHaveTheSpell)
        {
            return;
        }



        // The holders keep their own copies, so removal matches by name too.
        foreach (SpellHolder holder in spellHolderList)
        {
            if(holder.Spell != null && holder.Spell.Name == activatableSpell.Name)
            {
                holder.Spell = null;
                UpdateSpellDisplay();
                return;
            }
        }
    }

    /// <summary>
    /// A spell already on the bar by name is upgraded instead of taking a second slot; the level
    /// goes onto the passed instance, and the one held in the bar takes the same level.
    /// </summary>
    public void AddSpell(ActivatableSpell activatableSpell)
    {
        bool doIHaveTheSpell = false;
        foreach (ActivatableSpell spell in GetMyListOfSpellsFromSpellBar())
        {
            if (spell.Name == activatableSpell.Name)
            {
                doIHaveTheSpell = true;
                // Example: the bar holds level 1 and the passed instance is level 1; UpgradeSpell
                // makes the passed one 2 and the held copy is then set to 2. No display refresh
                // runs here, so the held copy is not re-cloned.
                UpgradeSpell(activatableSpell);
                spell.Lvl = activatableSpell.Lvl;
                break;
            }
        }
        if (doIHaveTheSpell)
        {
            return;
        }



        // Only the first empty slot is filled; with every slot full the spell is dropped without
        // notice.
        foreach (SpellHolder holder in spellHolderList)
        {
            if(holder.Spell == null)
            {
                holder.Spell = activatableSpell;
                // Re-clones every slot, so this slot stops referencing the passed instance.
                UpdateSpellDisplay();
                return;
            }
        }
    }

    void UpdateSpellDisplay()
    {
        foreach (SpellHolder holder in spellHolderList)
        {
            holder.UpdateSpellIcon();
        }
    }

    public List<ActivatableSpell> GetMyListOfSpellsFromSpellBar()
    {
        List<ActivatableSpell> list = new List<ActivatableSpell>();
        foreach (SpellHolder holder in spellHolderList)
        {
            if (holder.Spell != null)
            {
                list.Add(holder.Spell);
            }
        }
        return list;
    }

    /// <summary>
    /// Requires spellList to hold at least three entries, since the first three are read
    /// unconditionally.
    /// </summary>
    public List<Spell_And_Lvl> ShowPossibleUpgradeSpell(List<RawSpell> spellList)
    {
        List<ActivatableSpell> myActivatableSpells = GetMyListOfSpellsFromSpellBar();
        // Each offered spell starts at level 1 and gains one for every bar spell with the same
        // name. For example, if the bar holds spellList[1], the result is levels 1, 2, 1.
        List<Spell_And_Lvl> spellAndLvl = new List<Spell_And_Lvl>()
        {
            new Spell_And_Lvl(spellList[0],1),
            new Spell_And_Lvl(spellList[1],1),
            new Spell_And_Lvl(spellList[2],1)
        };



        for (int i = 0; i < myActivatableSpells.Count; i++)
        {
            for (int j = 0; j < spellList.Count; j++)
            {
                if (spellList[j].Name == myActivatableSpells[i].Name)
                {
                    // Read, changed and written back, so the increment is stored in the list even
                    // when the element is a struct copy.
                    Spell_And_Lvl spell_And_Lvl = spellAndLvl[j];
                    spell_And_Lvl.lvl++;
                    spellAndLvl[j] = spell_And_Lvl;
                }

            }
        }

        return spellAndLvl;
    }

    public void CanClickSpellBar(bool canClick)
    {
        foreach (SpellHolder holder in spellHolderList)
        {
            holder.CanClick(canClick);
        }
    }

    public void UpgradeSpell(ActivatableSpell activatableSpell)
    {
        Debug.Log("Upgrading spell");
        activatableSpell.Lvl++;
    }

    /// <summary>
    /// Sent by the state authority and run on every peer, so each client ticks its own slots down
    /// by one.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void DecreaseAllSpellCooldownsRpc()
    {
        foreach (SpellHolder holder in spellHolderList)
        {
            holder.DecreaseCooldown();
        }
    }
}
