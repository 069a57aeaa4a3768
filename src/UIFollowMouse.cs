/*
 * Keeps this UI element at the mouse's screen position plus a fixed offset on each physics step.
 */
using UnityEngine;

public class UIFollowMouse : MonoBehaviour
{
    Camera cam;

    [SerializeField] private Vector2 offset;

    void Awake()
    {
        cam = Camera.main;
    }

    
    void FixedUpdate()
    {
        Vector2 tmp = cam.WorldToScreenPoint(WorldState.GetMousePos());
        transform.position = tmp + offset;
    }
}
