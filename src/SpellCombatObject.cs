using UnityEngine;

[System.Serializable]
public struct SpellCombatObject
{
    /// <summary>
    /// Stored as a plain int; the shown code sets no range on it.
    /// </summary>
    public int HitChance;
    public Vector2Int Values;
}
