/*
 * Shared base for view behaviours: Awake finds the scene controller and models manager, throwing
 * if either is missing, then translates the Text components. While the view is enabled, its
 * abstract load and unload hooks are subscribed to the scene controller's events.
 */
using UnityEngine;

/// <summary>
/// Controller that is extended by each new view. 
/// </summary>
public abstract class ViewController : MonoBehaviour
{
    protected SceneController sceneController;
    protected ModelsManager modelsManager;

    protected abstract void AfterSceneLoad();

    protected abstract void BeforeSceneUnload();

    protected virtual void Awake()
    {
        sceneController = FindObjectOfType<SceneController>();
        if (!sceneController)
        {
            throw new UnityException("Scene Controller could not be found, ensure that it exists in the MainView scene.");
        }

        modelsManager = FindObjectOfType<ModelsManager>();
        if (!modelsManager)
        {
            throw new UnityException("Models Manager could not be found, ensure that it exists in the MainView scene.");
        }

        // FindObjectsOfTypeAll also returns inactive objects, so hidden text gets translated as
        // well.
        UnityEngine.UI.Text[] textComponents = Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>();
        LanguageHelper.Traslate(textComponents);
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Unity runs OnEnable after Awake, so sceneController is already set here; OnDisable removes
    /// the same handlers so a disabled view receives no scene events.
    /// </summary>
    void OnEnable()
    {
        sceneController.BeforeSceneUnload += BeforeSceneUnload;
        sceneController.AfterSceneLoad += AfterSceneLoad;
    }

    void OnDisable()
    {
        sceneController.BeforeSceneUnload -= BeforeSceneUnload;
        sceneController.AfterSceneLoad -= AfterSceneLoad;
    }
}
