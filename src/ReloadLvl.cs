/*
 * Unloads the active scene through the network runner, and on the scene authority alone loads
 * build index 0.
 */
using Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadLvl : SimulationBehaviour
{
    public void ReLoadLevel()
    {
        Runner.UnloadScene(SceneRef.FromIndex(SceneManager.GetActiveScene().buildIndex));
        if (Runner.IsSceneAuthority)
        {
            Runner.LoadScene(SceneRef.FromIndex(0));
        }

    }
}
