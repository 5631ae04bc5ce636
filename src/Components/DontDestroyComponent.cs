/// <summary>
/// Keeps its game object when another scene is loaded.
/// </summary>
public class DontDestroyComponent : MynosComponent
{
    public void Awake()
    {
        // Applies only to a root game object.
        DontDestroyOnLoad(gameObject);
    }
}
