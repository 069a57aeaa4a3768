/*
 * When a Player-tagged collider stays in its trigger, the chest hides on all peers and opens the
 * power-up choice; relocation waits for the next network tick.
 */
using Fusion;
using UnityEngine;

public class TreasureChest : NetworkBehaviour
{
    [SerializeField] PowerUpManager powerUpManager;

    [SerializeField]TreasureChestSpawner spawner;

    bool ChangePos;

    public override void FixedUpdateNetwork()
    {
        if (ChangePos)
        {
            // Integer Random.Range excludes the max, so x falls in -7..6 and y in -4..3.
            transform.position = new Vector3(Random.Range(-7, 7), Random.Range(-4, 4), 0);

            ChangePos = false;
        }
    }

    public void SpawnAtRandomPos()
    {
        ChangePos = true;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if(other.gameObject.tag != "Player")
        {
            return;
        }

        spawner.SetChestActiveStateRpc(false);

        powerUpManager.ShowPowerUps();
    }
}
