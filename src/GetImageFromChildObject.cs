/*
 * Returns the Image component on the child at a configured index.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetImageFromChildObject : MonoBehaviour
{
    [SerializeField] private int ChildIndex;

    public Image GetImage()
    {
        return transform.GetChild(ChildIndex).GetComponent<Image>();
    }
}
