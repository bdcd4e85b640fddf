using UnityEngine;

#if (UNITY_IOS && !UNITY_WP8) || PLATFORM_FACEBOOK || UNITY_ANDROID || UNITY_BLACKBERRY || UNITY_WIIU

[System.Serializable]
public class SharingButtons
{
    [SerializeField] private Rect _TwitterButtonRect    = new Rect(0,0,64,64);
    [SerializeField] private GUIStyle _TwitterStyle     = null;

    [SerializeField] private Rect _FacebookButtonRect   = new Rect(0,0,64,64);
    [SerializeField] private GUIStyle _FacebookStyle    = null;

    [SerializeField] private Rect _BragRect             = new Rect(0,0,50,50);
    [SerializeField] private GUIStyle _BragStyle        = null;
    [SerializeField] private Vector2 _BragShadowOffset  = new Vector2(2,2);

    public bool IsPostingToFacebook { get; private set; }
    
    private string _Score;
    private string _PostMessage;
    
    private void CacheValues()
    {
        Player player = MaxAxeGame.Instance != null ? MaxAxeGame.Instance.Player : null;
        
        if(player != null)
        {
            _Score = player.Score.ToString("n0");
        }
        else
        {
            _Score = 1000000.ToString("n0");
        }
        
        _PostMessage = "Diggin' @ExampleHandle.  I rocked " + _Score + " points... Beat that!";
    }
    
    public void DoGUI()
    {
        if(!SharedUI.Instance.PopupDialog.IsVisible)
        {
            UIUtils.LabelWithDropShadow(_BragRect, LM.Localize("Brag") + ":", _BragStyle, _BragShadowOffset);
            
            if(GUI.Button(_TwitterButtonRect, string.Empty, _TwitterStyle))
            {
                TweetScore();
            }
            
            if(GUI.Button(_FacebookButtonRect, string.Empty, _FacebookStyle))
            {
                OpenFacebookPostWindow();
            }
        }
    }
    
    private void TweetScore()
    {
        CacheValues();
        NORVEVOTwitterManager.Instance.ShowSheetComposer(_PostMessage, string.Empty, string.Empty);
    }

    private void OpenFacebookPostWindow()
    {
        CacheValues();
    }
}
#endif
