/*
 * Converts between screen and world positions through Camera.main, which is looked up on every
 * call.
 */
using UnityEngine;

public static class WorldState
{
    public static Vector2 GetMousePos()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public static Vector2 GetWorldToScreenPos(Vector2 pos)
    {
        return Camera.main.WorldToScreenPoint(pos);
    }
}
