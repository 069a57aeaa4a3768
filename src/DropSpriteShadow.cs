/*
 * At Start, builds a child GameObject named Shadow that copies this sprite, uses the shadow
 * material and draws one sorting order lower on the same layer, so it sits behind the sprite.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DropSpriteShadow : MonoBehaviour
{
    [SerializeField] private Vector2 ShadowOffset;
    [SerializeField] private Material ShadowMaterial;
    [SerializeField] private Vector2 scale;

    private SpriteRenderer spriteRenderer;
    private GameObject shadowGameobject;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        shadowGameobject = new GameObject("Shadow");
        var shadowSpriteRenderer = shadowGameobject.AddComponent<SpriteRenderer>();
        shadowSpriteRenderer.sprite = spriteRenderer.sprite;
        shadowSpriteRenderer.material = ShadowMaterial;
        shadowSpriteRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
        shadowSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder - 1;
        shadowGameobject.transform.parent = transform;

        UpdateShadow();
    }

    /// <summary>
    /// Runs only from Start, so later changes to the sprite or to the serialized offset and scale
    /// are not applied.
    /// </summary>
    void UpdateShadow()
    {
        shadowGameobject.transform.localScale = scale;
        shadowGameobject.transform.localPosition = Vector3.zero + (Vector3)ShadowOffset;
        shadowGameobject.transform.localRotation = transform.localRotation;
    }
}
