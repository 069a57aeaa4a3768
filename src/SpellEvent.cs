/*
 * Inspector-serializable UnityEvent that hands a SpellTargetObject to its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] 
public class SpellEvent : UnityEvent<SpellTargetObject>
{

}
