/*
 * Destroys its GameObject interval seconds after Start when DestroyAfterInstantiate is set, or
 * after DestroyAfterGivenInterval is called.
 */
using UnityEngine;

public class DestroyAfterInterval : MonoBehaviour
{
    [SerializeField] private float interval;
    [SerializeField] private bool DestroyAfterInstantiate; 


    void Start()
    {
        if (!DestroyAfterInstantiate)
        {
            return;
        }
        DestroyAfterSomeInterval();
    }

    /// <summary>
    /// This should be called when you want the object to be destroyed
    /// </summary>
    /// <param name="_interval"></param>
    public void DestroyAfterGivenInterval(float _interval=1) 
    {
        interval = _interval;
        Debug.Log("Calling to destroy object");
        DestroyAfterSomeInterval();
    }

    void DestroyAfterSomeInterval() 
    {
        // Any pending invoke on this component is cancelled first, so the latest call's interval
        // replaces an earlier countdown.
        if (IsInvoking())
        {
            CancelInvoke();
        }
        Invoke(nameof(Destroy), interval);
    }

    void Destroy() 
    {
        Destroy(gameObject);
    }

}
