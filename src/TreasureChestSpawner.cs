/*
 * Shows, hides and relocates one TreasureChest. A spawn request is routed to the state authority,
 * which broadcasts the active state to every peer and then flags the chest to move on its next
 * tick.
 */
using Fusion;
using UnityEngine;

public class TreasureChestSpawner : NetworkBehaviour
{
    [SerializeField] TreasureChest TreasureChest;

    [Networked]
    [OnChangedRender(nameof(GameObjectActiveStateChanged))]
    private bool Networked_IsActiveGameObject { get; set; }

    /// <summary>
    /// Only logs; the visible state is applied directly in the RPC.
    /// </summary>
    private void GameObjectActiveStateChanged()
    {
        Debug.Log("Chest got state changed to: " + Networked_IsActiveGameObject);
    }

    [Rpc(RpcSources.All, RpcTargets.All)]
    public void SetChestActiveStateRpc(bool IsActive)
    {
        Networked_IsActiveGameObject = IsActive;

        // Applied locally on each peer, because the RPC runs everywhere.
        this.TreasureChest.gameObject.SetActive(Networked_IsActiveGameObject);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void SpawnChestRpc()
    {
        Debug.Log("Trying to spawn chest");

        SetChestActiveStateRpc(true);

        this.TreasureChest.GetComponent<TreasureChest>().SpawnAtRandomPos();
    }
}
