/*
 * Drives one spell-bar slot as a small state machine. A click while Ready hands the slot's
 * SpellEvent to the player's PointAndClickManager and moves to ReadyToFire. CastTheSpell then
 * spends action points, spawns the networked spell and starts the cooldown, and DecreaseCooldown
 * counts it back to Ready. The slot holds its own clone of the spell, remade in Awake and in
 * UpdateSpellIcon. Pointer enter and exit show and hide an info popup for the held spell.
 */
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class SpellHolder : NetworkBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    Image SpellIcon;

    public ActivatableSpell Spell;

    public float currentCooldown;

    [SerializeField] SpellInfoPopup SpellInfoPopup;

    [SerializeField] SpellEvent SpellEvent ;

    PointAndClickManager PointAndClickManager;

    enum SpellState
    {
        Ready,
        ReadyToFire,
        Cooldown,

    }
    SpellState spellState;

    public CoolDownUI spellDownUI;

    private void Awake()
    {
        //events
        GetComponent<Button>()?.onClick.AddListener(() => ClickedOnSpell());

        SpellIcon = GetComponent<Image>();

        if (Spell != null)
        {
            //for avoiding to set upgrade on the prefab realtime
            Spell = Instantiate(Spell);

            SpellIcon.sprite = Spell.Image;
        }

    }
    public void ClickedOnSpell()
    {
        // After CanClick(false), every click is ignored whatever the state.
        if (!CanClickOnSpellHolder)
        {
            return;
        }
        
        // Looked up on each click; requires a GameObject tagged Player that carries a
        // PointAndClickManager.
        PointAndClickManager = GameObject.FindGameObjectWithTag("Player").GetComponent<PointAndClickManager>();

        switch (spellState)
        {
            case SpellState.Ready:
                SpellReady();
                break;
            // A second click while ReadyToFire starts the cooldown directly, without spawning a
            // spell or spending action points.
            case SpellState.ReadyToFire:
                SetSpellOnCoolDown();
                break;
            case SpellState.Cooldown:
                OnCoolDown();
                break;
            default:
                break;
        }
    }

    public bool CanClickOnSpellHolder = true;
    public void CanClick(bool canClick)
    {
        CanClickOnSpellHolder = canClick;   
    }

    void SpellReady()
    {
        // The manager only receives the event to invoke later with a target; nothing is spent or
        // spawned here.
        PointAndClickManager.AssignSpellToCast(SpellEvent);

        spellState = SpellState.ReadyToFire;
    }

    void SetSpellOnCoolDown()
    {
        currentCooldown = Spell.Cooldown;
        spellState = SpellState.Cooldown;

        // A zero cooldown skips the Cooldown state. Example: with Cooldown 2 the state becomes
        // Cooldown, and two DecreaseCooldown calls (2 to 1, then 1 to 0) return it to Ready.
        if(currentCooldown == 0)
        {
            spellState = SpellState.Ready;
        }
    }

    void OnCoolDown()
    {
        Debug.Log("The spell " + Spell.Name + " is on cooldown");
    }

    public void DecreaseCooldown()
    {
        if(Spell == null)
        {
            return;
        }
        // Drops by one per call, as each DecreaseAllSpellCooldownsRpc does; the value is clamped
        // so it never stays negative.
        currentCooldown -= 1;

        if(currentCooldown <= 0)
        {
            currentCooldown = 0;
            spellState = SpellState.Ready;
        }
    }

    public void CastTheSpell(SpellTargetObject spellTargetObject)
    {
        // When the points can't be taken, nothing is spawned and the state stays ReadyToFire.
        if (!ActionPointManager.Instance.TakePoints(Spell.ActionCost))
        {
            return;
        }

        // Spawned at the origin with the local player as input authority.
        Spell _spell = Runner.Spawn(Spell.SpellObject, Vector3.zero, Quaternion.identity, Runner.LocalPlayer).GetComponent<Spell>();

        _spell.Activate(spellTargetObject);

        SetSpellOnCoolDown();

        spellDownUI.gameObject.SetActive(true);
        spellDownUI.UpdateCooldownUI();
    }

    public bool CheckIfSpellIsReady()
    {
        if (spellState == SpellState.Ready)
        {
            return true;
        }
        return false;
    }

    #region //Interface
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Spell == null)
        {
            return;
        }

        SpellInfoPopup.gameObject.SetActive(true);

        SpellInfoPopup.DisplaySpellInfo(Spell.Name, Spell.Description, Spell.Cooldown.ToString(), Spell.ActionCost,Spell.Lvl);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SpellInfoPopup.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Stores the spell by reference, without cloning and without touching spellState. The cooldown
    /// is preloaded to the spell's full value, and a null spell clears the slot but leaves the icon
    /// and cooldown as they were.
    /// </summary>
    public void AssignSpell(ActivatableSpell _spell)
    {
        Spell = _spell;
        if (_spell != null)
        {
            SpellIcon.sprite = _spell.Image;

            currentCooldown = _spell.Cooldown;
        }
    }

    /// <summary>
    /// Runs for every holder whenever the bar changes, so each call re-clones the current spell and
    /// a spell put in by reference becomes this slot's own copy.
    /// </summary>
    public void UpdateSpellIcon()
    {
        if (Spell != null)
        {
            Spell = Instantiate(Spell);
            SpellIcon.sprite = Spell.Image;

        }
    }
}
