/*
 * A persistent object that, on application quit, clears game logic, objects and data, unloads
 * loaded models and frees unused assets.
 */
using Assimp;
using UnityEngine;

public class FinalizeProjectHandler : MonoBehaviour
{
    private bool _projectIsFinalized;

    public static FinalizeProjectHandler Instance { get; private set; }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // Holds the most recently awakened instance.
        Instance = this;

        Application.quitting += ClearResources;
    }

    private void ClearResources()
    {
        // The flag makes repeated calls do nothing after the first cleanup.
        if (_projectIsFinalized)
        {
            return;
        }

        Evvavo.GameStateData.ClearLogic();
        Evvavo.GameStateData.ClearObjects();
        Evvavo.GameStateData.ClearAllData();

        AssimpModelContainer.UnloadAll();
        Resources.UnloadUnusedAssets();

        _projectIsFinalized = true;
    }
}
