using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    /// <summary>
    /// Forwards the chosen class to the spawner found by the "PlayerClassSpawner" tag, which must
    /// be present in the scene.
    /// </summary>
    public void SpawnPlayer(ClassOS characterSpawner)
    {
        GameObject.FindGameObjectWithTag("PlayerClassSpawner").GetComponent<PlayerClassSpawner>().SpawnPlayer(characterSpawner);

    }
}
