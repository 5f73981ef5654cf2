using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Kept across scenes: carries a parameter (StringParam) to the next scene, which TitleController reads.
/// </summary>
public class GlobalObject : MonoBehaviour
{
    private static GlobalObject instance;

    // 初回起動では空
    public string StringParam = string.Empty;

    public static GlobalObject getInstance()
    {
        if (null == instance)
        {
            GameObject obj = new GameObject("GlobalObject");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<GlobalObject>();
        }
        return instance;
    }

    /// <summary>
    /// パラメータを持ってシーン移動
    /// </summary>
    public static void LoadLevelWithString(string scene, string param)
    {
        getInstance().StringParam = param;
        SceneManager.LoadScene(scene);
    }
}
