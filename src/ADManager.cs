/*
 * Keeps one lazily created ad manager alive across scenes and forwards ad requests to Java methods
 * on the current Android activity, choosing the method by name. Each Show wrapper passes a fixed
 * method name to ShowAD and then logs, while the ShowVideo overloads take the method name from the
 * caller.
 */
using UnityEngine;

public class ADManager : MonoBehaviour {

    static ADManager instance;
    /// <summary>
    /// The field is set only here, so the first access creates a new GameObject carrying this
    /// component; Unity's overloaded null check also makes a destroyed instance be recreated on the
    /// next access.
    /// </summary>
    public static ADManager Instance
    {

        get
        {
            if (instance == null)
            {
                instance = new GameObject("ADManager").AddComponent<ADManager>();
            }
            return instance;
        }

    }

    // Use this for initialization
    void Start() {
        // Keeping the object across scene loads keeps the cached instance valid after a scene
        // change.
        DontDestroyOnLoad(this.gameObject);
        Debug.Log("不可删除单例广告类生成完毕");
    }

    /// <summary>
    /// Calls the no-argument Java method named by methodName on the current activity. Any exception is
    /// discarded, so callers never see a failure, and the success logs in the wrappers run either
    /// way.
    /// </summary>
    public void ShowAD(string methodName)
    {
        Debug.Log(methodName);
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {

                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {

                    jo.Call(methodName);
                   
                }
            }
        }
        catch{ }
    }

    /// <summary>
    /// Same lookup as the overload above, but passes arg as the single argument of the Java call;
    /// exceptions are again discarded.
    /// </summary>
    public void ShowAD(string methodName,string arg)
    {
        Debug.Log(methodName);
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {

                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {

                    jo.Call(methodName, arg);

                }
            }
        }
        catch { }
    }
    /// <summary>
    /// 显示原生插屏
    /// </summary>
    public void ShowYS()
    {
        ShowAD("ShowYS");
        Debug.Log("原生调用成功");
    }

    public void ShowCtrl()
    {
        ShowAD("ShowCtrl");
        Debug.Log("ShowCtrl调用成功");
    }

    public void ShowPause()
    {
        ShowAD("ShowPause");
        Debug.Log("ShowPause调用成功");
    }

    public void ShowStartGame()
    {
        ShowAD("ShowStartGame");
        Debug.Log("ShowStartGame调用成功");
    }

    public void ShowDie()
    {
        ShowAD("ShowDie");
        Debug.Log("ShowDie调用成功");
    }

    /// <summary>
    /// The name is used directly as the Java method to call.
    /// </summary>
    public void ShowVideo(string name, string callbackObject, string callbackMethod)
    {
        ShowAD(name);
        Debug.Log(name + "激励调用成功");
    }

    public void ShowVideo(string name, string callbackObject, string callbackMethod, string arg)
    {
        ShowAD(name, arg);
        Debug.Log(name + "激励调用成功");
    }

    public void ExitGame()
    {
        // Closing the game goes through the activity method named "Exit".
        ShowAD("Exit");
        Debug.Log("退出游戏调用成功");
    }
}
