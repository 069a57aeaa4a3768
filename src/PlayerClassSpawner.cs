/*
 * Spawns the chosen class prefab, owned by the local player, and registers it in
 * TurnbasedManager's turn order.
 */
using UnityEngine;
using Fusion;

public class PlayerClassSpawner : NetworkBehaviour
{
    public void SpawnPlayer(ClassOS characterSpawner)
    {
        var spawnObject = Runner.Spawn(characterSpawner.playerObj, characterSpawner.spawnPosition, Quaternion.identity, Runner.LocalPlayer);

        TurnbasedManager.Instance.AddPlayerToTurnOrderRpc(spawnObject);

    }
}
