/*
 * Keeps a player's action point count, starting at 4 and capped at 5, and shows it on a row of UI
 * images where the first N images are active for N points. TakePoints spends points only when
 * enough remain and reports success, while GetPoints adds points up to the cap. Other code reaches
 * it through the static Instance, which is assigned in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionPointManager : MonoBehaviour
{
    [SerializeField]
    private List<Image> actionpoints = new List<Image>();

    public static ActionPointManager Instance;
    int playerActionPoints = 4;

    void Start()
    {
       
        // A second copy destroys only this component, so the earlier Instance stays in place.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        UpdateActionPointUI();
    }

    void Update()
    {
        //Simulation for debugging for actionpoints
        if (Input.GetKeyUp(KeyCode.U))
        {
            TakePoints(1);
        }
        if (Input.GetKeyUp(KeyCode.I))
        {
            GetPoints(4);
        }
    }

    public bool TakePoints(int amount)
    {
        // Spending is all or nothing: with 2 points, TakePoints(3) returns false and leaves 2.
        if (playerActionPoints >= amount)
        {
 
            playerActionPoints -= amount;
            Debug.Log(amount.ToString() + " actionpoints taken!");
            UpdateActionPointUI();
            return true;
        }
        else
        {
            Debug.Log("Cannot take " + amount + " points, only have " + playerActionPoints + " points!");
            return false;
        }
        
    }
    public void GetPoints(int amount = 4)
    {
        // Example: 3 points plus 4 would make 7, so the second branch sets exactly 5; at 5 or
        // more, only a message is logged.
        if (playerActionPoints + amount <= 5)
        {
            playerActionPoints += amount;
            Debug.Log("Got " + amount + " actionpoints!");
        }
        else if(playerActionPoints + amount > 5 && playerActionPoints < 5)
        {
            playerActionPoints = 5;
            Debug.Log("Cannot have more than 5 actionpoints, actionpoints are full");
        }
        else if (playerActionPoints >= 5)
        {
            Debug.Log("Cannot have more than 5 actionpoints!");
        }
        UpdateActionPointUI();
    }

    private void UpdateActionPointUI()
    {
        for (int i = 0; i < actionpoints.Count; i++)
        {
            if (i < playerActionPoints)
            {
                actionpoints[i].gameObject.SetActive(true);
                
            }
            else
            {
                actionpoints[i].gameObject.SetActive(false);
            }
        }
    }
}
