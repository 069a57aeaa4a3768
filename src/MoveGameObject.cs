using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
/// <summary>
/// This script is created to be attached to the character object, and then other scripts should call the public MoveTarget function.
/// </summary>

public class MoveGameObject : NetworkBehaviour
{
    public Transform TargetToMove;
    Vector2 TargetPos;  // For Networking over the server

    [SerializeField]
    float MoveSpeed;  // How fast the character moves from point A to B

    public void MoveTarget(Transform targetToMove, Vector2 endPos)
    {
        // Stops an earlier move so only one coroutine writes TargetPos.
        StopAllCoroutines();
        StartCoroutine(Move(targetToMove, endPos));
    }
    IEnumerator Move(Transform targetToMove, Vector2 endPos){
        TargetToMove = targetToMove;

        // Steps until within 0.07 units, then snaps exactly to endPos.
        while (Vector2.Distance(targetToMove.position, endPos) > 0.07f)
        {
            // The coroutine only computes the next position; FixedUpdateNetwork writes it to the
            // transform.
            TargetPos = Vector2.MoveTowards(targetToMove.position, endPos, Runner.DeltaTime * MoveSpeed);
            yield return new WaitForEndOfFrame();
        }
        
        TargetPos = endPos;

        // Cleared so FixedUpdateNetwork stops moving the transform.
        TargetToMove = null;
    }
    
    public override void FixedUpdateNetwork()
    {
        // Applies only while a move is in progress.
        if(TargetToMove)
        TargetToMove.position = TargetPos;
    }
}
