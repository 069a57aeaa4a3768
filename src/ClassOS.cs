/*
 * Asset that pairs a player prefab with the position it spawns at.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterSpawner.asset", menuName = "Class")]
public class ClassOS : ScriptableObject
{
    public GameObject playerObj;

        public Vector2 spawnPosition; 
}
