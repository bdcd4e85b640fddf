using UnityEngine;
using System.Collections;

#if UNITY_IOS || PLATFORM_FACEBOOK || UNITY_ANDROID || UNITY_BLACKBERRY || UNITY_WP8  || UNITY_WIIU
class ShareMenu : BaseMenu
{
	[SerializeField] private UILabel _NameLabel;
    [SerializeField] private UILabel _LevelLabel;
    [SerializeField] private UILabel _ScoreLabel;
    [SerializeField] private GameObject _HomeButton;
    [SerializeField] private GameObject _CameraButton;
    [SerializeField] private UITexture _CameraFlash;
    [SerializeField] private AudioClip _CameraAudioClip;

    private string _ScreenShotName = "ShareShot.png";
    public string ScreenShotFileName
    { 
        get 
        {
             return Application.persistentDataPath + "/" + _ScreenShotName;
        }
    }

    public void Start()
    {

        SharedUI.Instance.EnsureLoaded();
        _ScoreLabel.text = PersistentPlayerData.Instance.HighScore.ToString("N0");
        _LevelLabel.text = LM.Localize(PlayerLevelManager.Instance.Levels[PersistentPlayerData.Instance.PlayerLevelIndex].Name);

        _NameLabel.text = (PlatformServices.Instance.LeaderboardManager.PlayerName == "Max ( You )") ? "Max" : PlatformServices.Instance.LeaderboardManager.PlayerName;
        CameraTransitionManager cameraTransitionManager = Camera.main.GetComponent<CameraTransitionManager>();
        if (cameraTransitionManager)
        {
            cameraTransitionManager.TransitionToPosition("ShareMenu");
        }

        if (Intro.Instance)
        {
            Intro.Instance.SkipAnimation();
        }
        SetButtonVisibility(false);
        Invoke("TakePicture", 0.389f);
    }

    private void DoCameraFlash()
    {
        TweenColor tc = _CameraFlash.gameObject.GetComponent<TweenColor>();
        tc.enabled = true;
        tc.ResetToBeginning();
        tc.PlayForward();
        UIAudioManager.Instance.PlayUIAudio(_CameraAudioClip);
    }

    public void TakePicture()
    {
        Debug.Log("Take Picture");
        if (IsOkayToDoButtonAction)
        {
            DoCameraFlash();
            SetButtonVisibility(false);
            Invoke("TakePictureAndShareAtEndOfFrame", 1.7f);
        }
    }

	public void GoHome()
    {
        if (IsOkayToDoButtonAction)
        {
            CameraTransitionManager cameraTransitionManager = Camera.main.GetComponent<CameraTransitionManager>();
            if (cameraTransitionManager)
            {
                cameraTransitionManager.TransitionToPosition("MainMenu");
            }

            MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight, true);
        }
	} 

    private void TakePictureAndShareAtEndOfFrame()
    {
        StartCoroutine(TakePictureAndShareHelper());
    }

    private IEnumerator TakePictureAndShareHelper()
    {
        yield return new WaitForEndOfFrame();
        SaveScreenShot();
        #if UNITY_BLACKBERRY
        	Invoke("DoShareScreenShot", 0.1f);
        #endif

        #if UNITY_WP8 || UNITY_BLACKBERRY
        #else
       		ShareScreenShot();
        #endif
    }

    public void DoShareScreenShot()
    {
        SetButtonVisibility(false);
        DoCameraFlash();
        Invoke("ShareScreenShot", 2);
    }

    public void ShareScreenShot()
    {
        SetButtonVisibility(true);
        PictureSharingManager.Instance.ShareScreenshot(ScreenShotFileName, LM.Localize("Share Description"), "http://share-link.example/play");
    }

    private void RenderCameraToTexture(Camera inCamera, RenderTexture inRT)
    {
        RenderTexture prevCamRT = inCamera.targetTexture;
        inCamera.targetTexture = inRT;
        inCamera.Render();
        inCamera.targetTexture = prevCamRT;
    }

    private void SaveScreenShot()
    {
        Debug.Log("Save Screen Shot!");
        
        int width = 640;

        int height = 640 * Screen.height / Screen.width;

        RenderTexture rt		= new RenderTexture(width, height, 24);
        
        RenderCameraToTexture(Camera.main, rt);
        RenderCameraToTexture(NGUIRoot.Instance.Camera, rt);
        
        Texture2D screenShot    = new Texture2D(width, height, TextureFormat.RGB24, false);  

        RenderTexture.active	= rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        RenderTexture.active	= null; //can help avoid errors
        
        Destroy(rt);

        byte[] bytes			= screenShot.EncodeToPNG();
        Utils.WriteAllBytes(ScreenShotFileName, bytes);

        Debug.Log("Done writing");

	}

    private void SetButtonVisibility(bool inIsVisible)
    {
        _HomeButton.SetActive(inIsVisible);
        _CameraButton.SetActive(inIsVisible);
        GetComponent<UIPanel>().Refresh();
    }
}

#endif
