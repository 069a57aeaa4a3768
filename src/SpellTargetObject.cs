/*
 * Value type carrying a spell's clicked position, target player and caster.
 */
using UnityEngine;

[System.Serializable]
public struct SpellTargetObject
{
    public Vector2 ClickedPos;

    public GameObject PlayerTarget;

    public GameObject TheOneWhoCastTheSpell { get; set; }
}
