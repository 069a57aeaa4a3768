using UnityEngine;

[System.Serializable]
public struct SpellCombatObject
{
    /// <summary>
    /// A percentage from 0 to 100, stored as a plain int with no range set on it.
    /// </summary>
    public int HitChance;
    public Vector2Int Values;
}
