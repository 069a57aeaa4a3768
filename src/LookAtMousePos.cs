/*
 * Each frame turns this object's up axis to point away from the mouse cursor.
 */
using UnityEngine;

public class LookAtMousePos : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        RotatePlayerToMousePos();
    }

    void RotatePlayerToMousePos()
    {
        Vector2 mouse = WorldState.GetMousePos();
        transform.up = ((Vector2)transform.position - mouse).normalized;
    }
}
