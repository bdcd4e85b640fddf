/*
 * Lazily created singleton that draws recent messages in red on screen through OnGUI. After
 * InstallExceptionHandler is called, it also receives exception log entries. The first access to
 * Instance creates a persistent GameObject that survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnscreenLog : MonoBehaviour
{
    public static OnscreenLog Instance {
        get {
            if (_Instance == null) {
                var go = new GameObject("NORVEVOExceptionHandler");
                _Instance = go.AddComponent<OnscreenLog>();
                GameObject.DontDestroyOnLoad(go);
            }

            return _Instance;
        }
    }
    
    private static OnscreenLog _Instance;
    private GUIStyle _LogStyle = new GUIStyle();

    private List<string> _Messages = new List<string>();

    public void EnsureLoaded()
    {
        // Method exists purely to make sure accessing this singleton loads the instance
    }

    public void Log(string inMessage)
    {
        // Trims before adding, so the list holds at most 21 messages.
        if(_Messages.Count > 20)
        {
            _Messages.RemoveAt(0);
        }
        _Messages.Add(inMessage);
    }

    public static void InstallExceptionHandler()
    {
        // Registers a static callback; HandleLog acts only on exception entries.
        Application.RegisterLogCallback(new Application.LogCallback(HandleLog));
    }

    static void HandleLog(string inCondition, string inStackTrace, LogType inLogType)
    {
        if (inLogType == LogType.Exception) {

            // On-screen display happens only in debug builds, while the exception is forwarded in
            // every build.
            if(Debug.isDebugBuild) {
                Instance.Log (inCondition + "\n" + inStackTrace + "\n");
            }

            NORVEVOCrashlytics.LogException (inCondition, inStackTrace);
        }
    }

    protected void Awake()
    {
        _LogStyle.fontSize = 16;
        _LogStyle.normal.textColor = Color.red;
        _LogStyle.wordWrap = true;
    }

    void OnGUI()
    {
        for(int i = 0, iMax = _Messages.Count; i != iMax; ++i)
        {
            // Each message is drawn as its own label, wrapped to the full screen width.
            GUILayout.Label(_Messages[i], _LogStyle, GUILayout.Width(Screen.width));
        }
    }
}
