/*
 * Base spell asset holding the name, description, level and icon shown in menus.
 */
using UnityEngine;


public abstract class RawSpell : ScriptableObject
{
    public string Name;
    [TextArea(5, 10)] 
    public string Description;
    public int Lvl;
    public Sprite Image;
}
