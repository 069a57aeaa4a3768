/*
 * Runs the turn order for a networked match. Players register through an RPC that records their
 * network id, their game object and a UI portrait, and combat starts once the active player count
 * reaches the configured maximum. Turns advance on the state authority and wrap into a new round,
 * which may show a power-up and may spawn a chest. Each change of current player is broadcast so
 * every client marks who can act.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class TurnbasedManager : NetworkBehaviour
{
    [OnChangedRender(nameof(OnChangeTurnOrder))]
    [Networked, Capacity(6)] public NetworkLinkedList<NetworkId> NetPlayerTurnOrder { get; }
    private NetworkId CurrentPlayersTurn_NetworkID;
    /// <summary>
    /// Kept index-aligned with PlayerTurnOrderUI, and currentPlayerIndexTurn indexes into both
    /// lists.
    /// </summary>
    [SerializeField] private List<GameObject> PlayerTurnOrder;
    [Networked] private int currentPlayerIndexTurn { get; set; }
    [SerializeField] private int MaxAllowedPlayerCount;
    [Networked] private int RoundNumber { get; set; }
    [SerializeField] private int ChanceForTreasureChestToSpawn;
    
    [SerializeField] private GameObject WaitingForPlayersUI;
    [SerializeField] private GameObject PowerUpUI;
    [SerializeField] private GameObject EndTurnUI;
    [SerializeField] private TextMeshProUGUI WaitingForPlayersText;
    
    [SerializeField] private GameObject TurnOrderUI_Parent;
    [SerializeField] private GameObject UI_PlayerTurn;
    List<GameObject> PlayerTurnOrderUI = new List<GameObject>();
    
    [SerializeField] private TreasureChestSpawner TreasureChestSpawner;
    public static TurnbasedManager Instance { get; set; }

    [SerializeField] private GameObject ClassSelectionMenu;

    private void Awake()
    {
        // Keeps a single instance, and a duplicate destroys only this component, not its
        // GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    public override void Spawned()
    {
        
        
    }
    
    private void OnChangeTurnOrder()
    {

        Debug.Log("Round number value " + RoundNumber);
        
        // Runs whenever the networked turn order changes, and refreshes the text only while the
        // local list is below the maximum.
        if(PlayerTurnOrder.Count < MaxAllowedPlayerCount) WaitingForPlayersText.text = "Wating for players " + PlayerTurnOrder.Count + "/" + MaxAllowedPlayerCount;
    }
    
    public void StartTurnbasedCombat()
    {
        Debug.Log("Starting turn based combat");
        
        // Resets both counters so the first player in the list acts first, in round zero.
        currentPlayerIndexTurn = RoundNumber = 0;

        RollForSpawningTreasureChest();
        
        SetPlayerWhoCanActRpc();
        
        WaitingForPlayersUI.SetActive(false);
    }
    
    
    [Rpc(RpcSources.All, RpcTargets.All)]
    public void AddPlayerToTurnOrderRpc(NetworkId player)
    {
        // The networked list skips ids it already holds, while the local lists below are appended
        // whenever the object is found.
        if (!NetPlayerTurnOrder.Contains(player))
        {
            NetPlayerTurnOrder.Add(player);
        }
        
        if(Runner.TryFindObject(player, out NetworkObject obj))
        {
            PlayerTurnOrder.Add(obj.gameObject);

            // Each portrait is added at the same index as its player so the two lists stay
            // aligned.
            var tmp = Instantiate(UI_PlayerTurn, UI_PlayerTurn.transform.position, Quaternion.identity, TurnOrderUI_Parent.transform);
            tmp.gameObject.GetComponent<GetImageFromChildObject>().GetImage().sprite = obj.GetComponent<PlayerManager>().SpriteOfMe;
            PlayerTurnOrderUI.Add(tmp);
        }

        
        // Combat starts from the call that brings the active player count up to
        // MaxAllowedPlayerCount.
        if (Runner.ActivePlayers.Count() == MaxAllowedPlayerCount)
            StartTurnbasedCombat();
    }

    public void RemovePlayerFromTurnOrder(NetworkId player)
    {
        if (NetPlayerTurnOrder.Contains(player))
        {
            NetPlayerTurnOrder.Remove(player);
        }
        
        if(Runner.TryFindObject(player, out NetworkObject obj))
        {
            // Removing at one shared index keeps the player and portrait lists aligned.
            int index = PlayerTurnOrder.IndexOf(obj.gameObject);
            if (index >= 0)
            {
                PlayerTurnOrder.RemoveAt(index);
                Destroy(PlayerTurnOrderUI[index]);
                PlayerTurnOrderUI.RemoveAt(index);
            }
        }
    }
    
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void NextTurnRpc()
    {
        // With three players, index 2 gives 3 >= 3, so the round wraps back to index 0, while
        // index 1 just becomes 2.
        if (currentPlayerIndexTurn + 1 >= PlayerTurnOrder.Count)
        {
            NextRoundRpc();
        }
        else
        {
            
            currentPlayerIndexTurn++;
        }
        SetPlayerWhoCanActRpc();
    }
    
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void SetPlayerWhoCanActRpc()
    {
        for (int i = 0; i < PlayerTurnOrder.Count; i++)
        {
            // The acting player's portrait is stretched to 1.3 height, and all other portraits are
            // reset to normal scale.
            if (i == currentPlayerIndexTurn)
            {
                PlayerTurnOrder[i].GetComponent<PlayerManager>().CanActRpc();
                PlayerTurnOrderUI[i].transform.localScale = new Vector3(1f, 1.3f, 1f);
            }
            else
            {
                PlayerTurnOrder[i].GetComponent<PlayerManager>().CannotActRpc();
                PlayerTurnOrderUI[i].transform.localScale = Vector3.one;
            }
        }
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void NextRoundRpc()
    {
        Debug.Log("Next round");
       
        currentPlayerIndexTurn = 0;
        RoundNumber++;
        // RoundNumber starts at 0, so the power-up shows on the second, fourth and later round
        // changes.
        if (RoundNumber % 2 == 0)
        {
            DisplayPowerUpRpc();
        }

        
        RollForSpawningTreasureChest();
        
        // Every registered player regenerates at the start of each new round.
        foreach (var player in PlayerTurnOrder)
        {
            player.GetComponent<PlayerManager>().RegenerateStuffRpc();
        }
    }

    [Rpc(RpcSources.All, RpcTargets.All)]
    private void DisplayPowerUpRpc()
    {
        PowerUpUI.SetActive(true);
    }

    private void RollForSpawningTreasureChest()
    {
        // A failed roll skips the chest for this round.
        if(!CombatCalculator.RollDie(ChanceForTreasureChestToSpawn)) return;
        
        TreasureChestSpawner.SpawnChestRpc();
    }
    
}
