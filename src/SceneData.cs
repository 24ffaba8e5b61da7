using UnityEngine;
using UnityEngine.SceneManagement;

//scriptable object use to keep track of level data
public class SceneData : ScriptableObject
{
    /// <summary>
    /// The scene sprite bg.
    /// </summary>
    public Sprite sceneSprite;
    /// <summary>
    /// The name of the scene.
    /// </summary>
    public string sceneName;
    /// <summary>
    /// The title of the scene.
    /// </summary>
    public string sceneTitle;
}
