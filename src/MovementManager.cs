/*
 * Tracks a movement budget against a maximum and shows it on the scene's MovementBar slider and
 * text. Only the state-authority instance binds the UI, fills the budget in Start and handles the
 * debug keys. Movement and MaxMovement are plain fields, so each peer keeps its own values.
 */
using UnityEngine;
using Fusion;
using UnityEngine.UI;
using TMPro;

public class MovementManager : NetworkBehaviour
{
     
    public int MaxMovement, Movement;

    public GameObject MovementUI;
    Slider MovementSlider;
    public TextMeshProUGUI TextMovement { get; set; }
    void Start(){

        if(!HasStateAuthority){
            return;
        }

        Movement = MaxMovement;

        MovementUI = GameObject.FindWithTag("MovementBar");
        MovementUI.SetActive(true);
        MovementSlider = MovementUI.GetComponent<Slider>();
        MovementSlider.maxValue = MaxMovement;
        TextMovement = MovementUI.GetComponentInChildren<TextMeshProUGUI>();
        
        MovementChanged();
    }

    void Update(){
        
        if(!HasStateAuthority){
            return;
        }

        if(Input.GetKeyDown(KeyCode.Space)){
            RegenerateMovement(-1);
        }

        if(Input.GetKeyDown(KeyCode.A)){
            ChangeMaxMovement(1);
        }
         if(Input.GetKeyDown(KeyCode.D)){
            ChangeMaxMovement(-1);
        }
    }

    void MovementChanged()
    {
        // Returns early on other peers, whose UI fields were never assigned in Start.
        if(!HasStateAuthority){
            return;
        }

        TextMovement.text = Movement + "/" + MaxMovement;
        MovementSlider.value = Movement;
    }

    public void DecreaseMovement(int value)
    {
        Movement -= value;
        MovementChanged();
    }

    /// <summary>
    /// -1 is a marker for a full refill, so a literal -1 cannot subtract one point. Otherwise, with
    /// max 5 and movement 2, +2 gives 4, and +4 gives 6, which is capped to 5.
    /// </summary>
    public void RegenerateMovement(int value = -1){         // Regens value amount of movement for the player

        if(value == -1){                                    // If no value is added to args, default to regen full movementbar
            Movement = MaxMovement;
        } else {

            Movement += value;
            if(Movement > MaxMovement){                     // If the regenerated movement is over the MaxMovement, set the current movement to MaxMovement
                Movement = MaxMovement;
            }

        }

        MovementChanged();
    }

    /// <summary>
    /// Follows the same steps as Health.ChangeMaxHp: both values floor at 1, and movement is capped
    /// at the new maximum.
    /// </summary>
    public void ChangeMaxMovement(int changeVal){
        MaxMovement += changeVal;
        if(changeVal > 0){
            Movement += changeVal;
        }

        if(MaxMovement < 1){
            MaxMovement = 1;
        }

        if(Movement < 1){
            Movement = 1;
        }

        MovementSlider.maxValue = MaxMovement;

        if(MaxMovement < Movement){
                Movement = MaxMovement;
        }
        MovementChanged();
    }
}
