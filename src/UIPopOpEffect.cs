/*
 * Shows an animated text popup over a world transform. PopUp plays the Animation, sets the text
 * and places the popup at the target's screen position plus the offset.
 */
using TMPro;
using UnityEngine;


public class UIPopOpEffect : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private Vector2 offset;

    private TextMeshProUGUI textUI;

    void Start()
    {
        textUI = GetComponent<TextMeshProUGUI>();
    }
    
    void OnEnable()
    {

    }

    void Update()
    {
        // Pressing Space shows a sample popup on the current target.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PopUp( "22", target);
        }
    }

    public void PopUp(string text, Transform _target)
    {
        GetComponent<Animation>().Play();
        textUI.text = text;
        target = _target;
        var tmp = WorldState.GetWorldToScreenPos(target.position);
        transform.position = tmp + offset;
        var recT = GetComponent<RectTransform>();
        // Zeroing local z keeps the popup flat on its canvas plane.
        recT.localPosition = new Vector3(recT.localPosition.x, recT.localPosition.y, 0);
    }
}
