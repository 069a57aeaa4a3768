/*
 * Per-player network component that gathers the player's movement, health and click handling,
 * along with the scene's spell bar, action point and end-turn UI, when it is spawned. It also
 * switches whether the player may act. The turn RPCs run on the state authority. CanActRpc and
 * CannotActRpc toggle click input, the spell bar and the end-turn button together.
 * RegenerateStuffRpc refreshes spell cooldowns, movement and action points. Spawned must run
 * before these RPCs, because they use the references it fills.
 */
using Fusion;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// These required components guarantee that the GetComponent calls in Spawned find Health,
/// MovementManager and PointAndClickManager.
/// </summary>
[RequireComponent(typeof(Health))]

[RequireComponent(typeof(MovementManager), typeof(PointAndClickManager))]
public class PlayerManager : NetworkBehaviour
{

    public Sprite SpriteOfMe;

    public bool IsDead;

    public int Movement;
    public int MaxMovement;

    public int Health;
    public int MaxHealth;

    public int HitChance;

    public int ActionPoints;
    public int MaxActionPoints;

    public int BonusMovement;
    public int BonusMaxMovement;
    
    public int BonusHealth;
    public int BonusMaxHealth;

    public int BonusActionPoints;
    public int BonusMaxActionPoints;
    
    public int BonusAllDamage;
    public int BonusHitChance;

    public int BonusLifeOnHit;

    public Health MyHealth;

    public bool canAct { get; private set; }
    
    public MovementManager MovementManager;
    public SpellbarManager SpellbarManager;
    public ActionPointManager ActionPointManager;
    
    public PointAndClickManager PointAndClickManager;
    
    private GameObject endTurnUI;
    

    public override void Spawned()
    {
        MovementManager = GetComponent<MovementManager>();
        MyHealth = GetComponent<Health>();

        // Scene UI is found by tag, so the SpellBar, ActionPoints and EndTurn tags must each exist
        // in the loaded scene.
        SpellbarManager = GameObject.FindGameObjectWithTag("SpellBar").GetComponent<SpellbarManager>();
        ActionPointManager = GameObject.FindGameObjectWithTag("ActionPoints").GetComponent<ActionPointManager>();
        endTurnUI = GameObject.FindGameObjectWithTag("EndTurn");
        PointAndClickManager = GetComponent<PointAndClickManager>();
        
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void CanActRpc() => Activate(true);

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void CannotActRpc() => Activate(false);

    /// <summary>
    /// Both RPCs route through here, so input, the spell bar and the end-turn button always change
    /// together.
    /// </summary>
    private void Activate(bool active)
    {
        PointAndClickManager.Act(active);
        SpellbarManager.CanClickSpellBar(active);
        endTurnUI.SetActive(active);
    }
    
    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RegenerateStuffRpc()
    {
        SpellbarManager.DecreaseAllSpellCooldownsRpc();
        MovementManager.RegenerateMovement(-1);
        // Each call grants 4 action points through the action point manager.
        ActionPointManager.GetPoints(4);
    }
}
