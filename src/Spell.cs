/*
 * Networked scene object that reacts to a cast using the given target data.
 */
using Fusion;
using UnityEngine;

public abstract class Spell : NetworkBehaviour
{
    public abstract void Activate(SpellTargetObject spellTargetObject);
}
