using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes by name behind the dialog canvas's transitional: the scene loads once it has faded in, and it
/// fades out once the scene has loaded. A request for the scene that is already loading is ignored.
/// </summary>
public class SceneController : PunBehaviourSingleton<SceneController>
{
    // Each member is named after a scene, since scene names are parsed into it.
    public enum GameScenes { Launcher, SmallMainMenu_quavitia, DesertMap, WinterMap, BlockMap1, Lobby, Transition }

    private static readonly GameScenes[] maps = { GameScenes.DesertMap, GameScenes.WinterMap, GameScenes.BlockMap1 };

    private string loadingScene;

    public GameScenes activeScene
    {
        get { return (GameScenes)System.Enum.Parse(typeof(GameScenes), SceneManager.GetActiveScene().name); }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loadingScene = null;
        Singleton<DialogCanvasController>.Instance.HideTransitional(null);
    }

    public void RequestSceneChange(GameScenes scene)
    {
        if (loadingScene == scene.ToString())
        {
            return;
        }
        loadingScene = scene.ToString();
        Singleton<DialogCanvasController>.Instance.RequestTransitional(() => SceneManager.LoadScene(loadingScene));
    }

    /// <summary>
    /// The master client loads one of the maps for the whole room (the others follow through
    /// PhotonNetwork.automaticallySyncScene).
    /// </summary>
    public void RequestPhotonRandomMap()
    {
        if (!PhotonNetwork.isMasterClient || loadingScene != null)
        {
            return;
        }
        loadingScene = maps[Random.Range(0, maps.Length)].ToString();
        Singleton<DialogCanvasController>.Instance.RequestTransitional(() => PhotonNetwork.LoadLevel(loadingScene));
    }

    public void ReloadCurrentScene()
    {
        RequestSceneChange(activeScene);
    }
}
