/*
 * Snaps this object to its target's position every LateUpdate, after the frame's Update moves.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [SerializeField] private GameObject target;

    void LateUpdate()
    {
        transform.position = target.transform.position;
    }

    public void SetTarget(GameObject gameObject)
    {
        target = gameObject;
    }
}
