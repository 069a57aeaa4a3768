/*
 * Scene-wide singleton holding the spell assets that power-up choices are drawn from. Awake keeps
 * the first instance and destroys the component on any later duplicate. GetRandomSpells picks
 * distinct spells. Quitting resets every spell's Lvl to 1, because levels live on the shared
 * assets.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;

public class SpellAccessor : MonoBehaviour
{
    [SerializeField] private List<RawSpell> spells;

    public static SpellAccessor Instance { get; private set; }
    
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only the duplicate component is destroyed, not its GameObject.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    public List<RawSpell> GetAllSpells()
    {
        return spells;
    }
    
    public List<RawSpell> GetAllSpellsByType<T>()
    {
        List<RawSpell> result = new List<RawSpell>();
        foreach (var spell in spells)
        {
            // This is an exact type match, so subclasses of T are not included.
            if (spell.GetType() == typeof(T))
            {
                result.Add(spell);
            }
        }

        return result;
    }

    public List<RawSpell> GetRandomSpells(int amount = 3)
    {
        List<RawSpell> result = new List<RawSpell>();

        // Draws repeat until amount distinct spells are collected, so the list must hold at least
        // amount distinct entries for the loop to end.
        while (result.Count < amount)
        {
            RawSpell rawSpell = spells[Random.Range(0, spells.Count)];
            if (!result.Contains(rawSpell)) result.Add(rawSpell);
        }

        return result;
    }

    private void OnApplicationQuit()
    {
        foreach (var rawSpell in spells)
        {
            rawSpell.Lvl = 1;
        }
    }
}
