/*
 * When the local player joins the session, spawns the configured network object at the set
 * position; joins by other players are ignored.
 */
using Fusion;
using TMPro;
using UnityEngine;

public class SpawnObjectOnPlayerSpawn : SimulationBehaviour, IPlayerJoined
{
    [SerializeField] private GameObject MyGameObject;
    [SerializeField] private Vector2 pos;

    public void PlayerJoined(PlayerRef player)
    {
        if (player == Runner.LocalPlayer)
        {
            Runner.Spawn(MyGameObject, pos);
        }
    }
}
