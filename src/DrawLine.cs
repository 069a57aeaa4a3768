/*
 * Draws a line from the mouse's world position to a given point and shows the rounded distance as
 * the movement cost. The line turns red when that cost exceeds the allowed distance and green
 * otherwise.
 */
using UnityEngine;
using Unity.Mathematics;
using TMPro;

public class DrawLine : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI MovementCostIndicator;
    public Color red;
    public Color green;
    private LineRenderer LR;
    private Vector2[] points;

    void Awake() {
        LR = GetComponent<LineRenderer>();
    }

    public void ShowMovementLine(Vector2 point, float allowedDistance){
        var mouse = WorldState.GetMousePos();
    
        var p = (int) math.round(Vector2.Distance(mouse, point));
        // Raises a cost of 0 to 1, so a distance of 0.4 rounds to 0 but displays 1.
        p = math.clamp(p, 1, p);
        MovementCostIndicator.text = p.ToString();

        points = new Vector2[] // Draws a line from the characters current position to where the mouse is
        {
            mouse,
            point
        };

        LR.positionCount = 2;
        
        for(var i = 0; i < points.Length; i++){
            LR.SetPosition(i, points[i]);
        }

        // The rounded cost is compared, so with 4 allowed, a distance of 4.4 rounds to 4 and stays
        // green.
        if(p > allowedDistance){
            LR.startColor = red;
            LR.endColor = red;

        } else {
            LR.startColor = green;
            LR.endColor = green;
        }
    }
}
