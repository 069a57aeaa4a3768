/*
 * Tints this sprite in the Friend or Foe color and toggles it as an outline. Start scales it
 * uniformly by a factor from 1 to 1.5 and applies the initial visibility.
 */
using UnityEngine;


[RequireComponent(typeof(SpriteRenderer))]
public class Outline : MonoBehaviour
{
    public enum FriendOrFoe
    {
        Friend,
        Foe
    }

    public Color Friend;
    public Color Foe;

    SpriteRenderer spriteRenderer;
    [SerializeField] private bool isVisible;
    [Range(1f, 1.5f)]
    [SerializeField] private float scale;
    [SerializeField] FriendOrFoe friendOrFoe;
    
    void Start()
    {
        transform.localScale = new Vector3(scale, scale, scale);
        spriteRenderer = GetComponent<SpriteRenderer>();
        SpriteRendererColor();
        spriteRenderer.enabled = isVisible;
    }

    /// <summary>
    /// Only stores the side; the color is applied at the next ShowOutline or Start.
    /// </summary>
    public void AssignFriendOrFoe(FriendOrFoe _friendOrFoe)
    {
        friendOrFoe = _friendOrFoe;
    }

    void SpriteRendererColor()
    {
        switch (friendOrFoe)
        {
            case FriendOrFoe.Friend:
                spriteRenderer.color = Friend;
                break;
            case FriendOrFoe.Foe:
                spriteRenderer.color = Foe;
                break;
            // A value outside the enum leaves the current color unchanged.
            default:
                break;
        }
    }

    public void ShowOutline(bool show)
    {
        SpriteRendererColor();
        spriteRenderer.enabled = show;
        isVisible = show;
    }
}
