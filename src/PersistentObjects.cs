using UnityEngine;

/// <summary>
/// The start of the game, in the SplashScreen scene. Its object carries the managers every scene
/// shares and is kept across scene loads; it performs the loads that scripts post.
/// </summary>
public class PersistentObjects : MonoBehaviour {
    public static GameState gameState;
    public static SoundManager soundManager;
    public static IAPManager iapManager;
    public static AdManager adManager;

    void Awake() {
        gameState = new GameState();
        soundManager = component<SoundManager>();
        iapManager = component<IAPManager>();
        adManager = component<AdManager>();
        DontDestroyOnLoad(gameObject);
        NotificationCenter.AddObserver(NotificationType.LoadLevel, onLoadLevel);
    }

    /// <summary>
    /// The managers are components on this object; one missing is added.
    /// </summary>
    T component<T>() where T : Component {
        T found = GetComponent<T>();
        return found ? found : gameObject.AddComponent<T>();
    }

    void Start() {
        Application.LoadLevel("MainScreen");
    }

    void OnDestroy() {
        NotificationCenter.RemoveObserver(NotificationType.LoadLevel, onLoadLevel);
    }

    void onLoadLevel(object sceneName) {
        Application.LoadLevel((string)sceneName);
    }
}
