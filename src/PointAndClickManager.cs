/*
 * Turns mouse clicks into moves or spell casts for the player this peer owns. Update runs only on
 * the state authority: it latches a left click and disarms the selected spell on a right click.
 * FixedUpdateNetwork consumes the latched click on the network tick. It raycasts under the cursor
 * and classifies the hit by its tag. It then either casts the spell armed through
 * AssignSpellToCast or moves the player. The shared spellTargetObject carries caster, target and
 * clicked position from the raycast to the spell. Act switches tick handling on or off, and a
 * running move blocks new clicks until it finishes.
 */
using System;
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class PointAndClickManager : NetworkBehaviour
{
    [Range(0, 100)] 
    public float MovementSpeed;

    private bool isMoving;

    private bool MouseClick;

    public bool DrawMovementLine;
    
    private MovementManager MovementManager;
    
    private MoveGameObject MoveGameObject;

    private DrawLine DrawLineMovement;

    private SpriteRenderer SpriteRenderer, SpriteRendererChild;

    public bool CanAct = true;
    
    /// <summary>
    /// WhatIClicking fills this with caster, clicked object and position, and CastSpell then passes
    /// it to the armed spell.
    /// </summary>
    SpellTargetObject spellTargetObject;
    private SpellEvent MyCurrentSpellEvent;
    
    private Vector2 MousePos;
    private void Start()
    {
        // The owner sees its own player as Player and every other player as Enemy; these tags
        // drive click classification and which spells hit.
        gameObject.tag = HasStateAuthority == true ? "Player" : "Enemy";
        SpriteRenderer = GetComponent<SpriteRenderer>();
        SpriteRendererChild = transform.GetChild(0).GetComponent<SpriteRenderer>();
        if (!HasStateAuthority)
        {
            SpriteRendererChild.GetComponent<Outline>().AssignFriendOrFoe(Outline.FriendOrFoe.Foe);
        }
        else
        {
            SpriteRendererChild.GetComponent<Outline>().AssignFriendOrFoe(Outline.FriendOrFoe.Friend);
        }

        
        // Non-owners stop here, so their MoveGameObject, MovementManager and line drawer stay
        // unset; Update also returns early for them, so they never latch a click.
        if (!HasStateAuthority) return;

        MoveGameObject = GetComponent<MoveGameObject>();
        spellTargetObject.TheOneWhoCastTheSpell = gameObject;
        MovementManager = GetComponent<MovementManager>();
        DrawLineMovement = GameObject.FindWithTag("DrawLineMovement").GetComponent<DrawLine>();


    }

    public void Act(bool act)
    {
        Debug.Log("Yo point and click can act? " + act);
        CanAct = act;
    }

    
    private void Update()
    {
        if (!HasStateAuthority) return;
        if (DrawMovementLine)
        {
            DrawLineMovement.ShowMovementLine(transform.position, MovementManager.Movement);
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            // Input is read every frame but handled on the network tick, so the click stays
            // latched until FixedUpdateNetwork consumes it.
            MouseClick = true;
        }

        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            MyCurrentSpellEvent = null;
        }

        
    }

    
    public override void FixedUpdateNetwork()
    {
        // While acting is disabled, a latched click is kept and is handled once Act(true) is
        // called.
        if (!CanAct) return;
        
        if (isMoving) //moving
        {
            // Clicks made during a move are dropped.
            MouseClick = false;

            // The move counts as finished only when MoveGameObject clears TargetToMove, which is
            // polled on every tick.
            isMoving = MoveGameObject.TargetToMove != null;
            return;
        }
        
        if (MouseClick) //when mouse click
        {
            MouseClick = false;
            switch (WhatIClicking())
            {
                case WhatIClick.Spell:
                case WhatIClick.UI:
                    // Clicks on UI or on a spell object leave the armed spell armed.
                    return; //nothing is being clicked that can activate a script, so return
                case WhatIClick.Enemy:
                    // Enemy is returned only when a collider was hit, so PlayerTarget is set here;
                    // without an armed spell, clicking an enemy does nothing.
                    if (HasSpellToCast() && HasPlayerTarget())
                    {
                        CastSpell();
                    }
                    break;
                case WhatIClick.Player:
                    // WhatIClicking set the caster on the hit, so this cast goes ahead whenever a
                    // spell is armed.
                    if (HasSpellToCast() && HasAllyTarget())
                    {
                        CastSpell();
                    }
                    break;
                case WhatIClick.MovableEnvironment:
                    // PlayerTarget is non-null here only when a collider with an unrecognised tag
                    // was hit, so a spell casts on such objects. A click on bare ground moves the
                    // player even with a spell armed.
                    if (HasSpellToCast() && HasPlayerTarget())
                    {
                        CastSpell();
                    }
                    else
                    {
                        Move();
                    }
                    break;
            }
            
        }
    }
    

    private void CastSpell()
    {
        // Target, caster and armed spell are cleared after the invoke, so each click casts at most
        // once and a new spell must be armed for the next cast.
        MyCurrentSpellEvent.Invoke(spellTargetObject);
        spellTargetObject.PlayerTarget = null;
        spellTargetObject.TheOneWhoCastTheSpell = null;
        MyCurrentSpellEvent = null;

    }
    private bool HasSpellToCast()
    {
        return MyCurrentSpellEvent != null;
    }

    private bool HasPlayerTarget()
    {
        return spellTargetObject.PlayerTarget != null;
    }

    private bool HasAllyTarget()
    {
        return spellTargetObject.TheOneWhoCastTheSpell != null;
    }
    public void AssignSpellToCast(SpellEvent spellEvent)
    {
        MyCurrentSpellEvent = spellEvent;
    }

    private void Move()
    {
        Vector2 _clickedPos = WorldState.GetMousePos();
        // Distance is rounded to whole units and raised to at least 1. For example, a click 2.4
        // units away costs 2 movement and one 0.3 units away costs 1.
        int distance = (int)Math.Round(Vector2.Distance(_clickedPos, transform.position));
        distance = Mathf.Clamp(distance, 1, distance);
        // The move is refused if it would drive movement below zero, for example with 3 movement
        // left and a distance of 4.
        if (MovementManager.Movement - distance < 0) return;
        

        MovementManager.DecreaseMovement(distance);
        
        MoveGameObject.MoveTarget(gameObject.transform, MousePos);
        isMoving = true;
        // Both sprites are flipped when the click lies to the right of the player.
        SpriteRenderer.flipX = SpriteRendererChild.flipX = _clickedPos.x > transform.position.x;
    }



    private WhatIClick WhatIClicking()
    {
        if (IsMouseOverUI())
        {
            return WhatIClick.UI;
        }
        
        MousePos = WorldState.GetMousePos();
        // A zero-direction ray only finds a collider under the cursor point on the Default layer,
        // using the runner's physics scene.
        RaycastHit2D hit = Runner.GetPhysicsScene2D().Raycast(MousePos, Vector2.zero, 1000, LayerMask.GetMask("Default"));
        WhatIClick returnVal = WhatIClick.MovableEnvironment;
        
        if (hit.collider != null)
        {
            // The tag text is parsed as a WhatIClick name, so Player and Enemy map directly; any
            // tag that does not parse counts as movable environment.
            if (!Enum.TryParse(hit.collider.gameObject.tag, out returnVal)) returnVal = WhatIClick.MovableEnvironment;
            // The caster is set again on every hit, because CastSpell clears it.
            spellTargetObject.TheOneWhoCastTheSpell = gameObject;
            spellTargetObject.PlayerTarget = hit.collider.transform.gameObject;
            spellTargetObject.ClickedPos = hit.collider.transform.position;
            Debug.Log("hit a collider: " + returnVal);
        }
        else
        {
            // With no hit the target is cleared, and the tick then falls through to Move.
            spellTargetObject.PlayerTarget = null;
            spellTargetObject.ClickedPos = MousePos;
        }

        return returnVal;
    }

    private bool IsMouseOverUI()
    {
        return (EventSystem.current.IsPointerOverGameObject());
    }
}
