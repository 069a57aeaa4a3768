/*
 * On Start, instantiates every listed prefab once as a child of TransformParent, at its position
 * with no rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingletonObjectSpawner : MonoBehaviour
{
    [SerializeField] private List<GameObject> SingletonObjects;
    [SerializeField] private Transform TransformParent;

    void Start()
    {
        SpawnSingletonObject();
    }

    void SpawnSingletonObject()
    {
        foreach(var singletonObject in SingletonObjects){
            Instantiate(singletonObject, TransformParent.position, Quaternion.identity, TransformParent);
        }
    }
}
