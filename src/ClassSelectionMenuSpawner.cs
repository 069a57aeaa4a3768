/*
 * On Fusion's player-joined callback, only the local player's own join creates the class selection
 * menu under the canvas tagged MyUICanvas.
 */
using UnityEngine;
using Fusion;

public class ClassSelectionMenuSpawner : SimulationBehaviour, IPlayerJoined
{
    [SerializeField] private GameObject ClassSelectionMenu;

    public PlayerRef TheGodamnPlayer;

    public void PlayerJoined(PlayerRef player)
    {
        if (player == Runner.LocalPlayer)
        {
            TheGodamnPlayer = player;
            Debug.Log("Player joined" + TheGodamnPlayer.PlayerId);

            var classmenu = Instantiate(ClassSelectionMenu);
            // Passing false keeps the prefab's local layout instead of its world position.
            classmenu.transform.SetParent(GameObject.FindGameObjectWithTag("MyUICanvas").transform, false);
        }
    }

}
