/*
 * Runs timed slide and fade transitions for a menu in a 640x960 reference space that is scaled to
 * the screen. StartTransition or StartTransitionToMenu sets a transition type. Each
 * UpdateTransition call then advances a 0-to-1 ratio and rewrites either the matrix translation or
 * the fade alpha. When the ratio reaches 1, it calls CompleteTransition. An outgoing transition
 * destroys the menu and leaves it flagged, so IsTransitioning stays true afterwards and later
 * transitions and button actions are refused.
 */
using UnityEngine;

public class BaseMenu : MonoBehaviour
{
    private float _CurrentTransitionDuration;
    private float _CurrentTransitionRatio;
    private MenuTransitionType _CurrentTransitionType;
    private bool _HasTransitionedOff;
    /// <summary>
    /// Only the translation entries [0,3] and [1,3] are written; the matrix is reset to identity
    /// when a new transition starts.
    /// </summary>
    private Matrix4x4 _CurrentTransitionMatrix = Matrix4x4.identity;
    private Color _FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public SavedMenuState _MenuState;
    [SerializeField]
    private bool _IsNGUI;

	public bool ShouldPlaySlideOnPush = true;
    public float DefaultMenuTransitionTime = 0.25f;

	public float CurrentTransitionDuration { get { return _CurrentTransitionDuration; } }
	public float CurrentTransitionRatio { get { return _CurrentTransitionRatio; } }
	protected Matrix4x4 ScaleMatrix { get; private set; }
    protected Matrix4x4 InvScaleMatrix { get; private set; }
	public bool IsTransitioning
	{
        // Stays true once an outgoing transition completes, because _HasTransitionedOff is only
        // ever set, never cleared.
        get { return (_CurrentTransitionType != MenuTransitionType.None) || _HasTransitionedOff; }
	}
    public bool IsNGUI
    {
        get { return _IsNGUI; }
    }
	protected void InitBaseMenu()
	{
        // On a 1280x1920 screen both scale factors are 2.
        ScaleMatrix = Matrix4x4.Scale (new Vector3 (Screen.width / 640.0f, Screen.height / 960.0f, 1.0f));
        InvScaleMatrix = ScaleMatrix.inverse;
        // A transition started before this call has already written its offset, so that offset is
        // kept rather than reset.
        if (!IsTransitioning)
        {
            ResetTransitionMatrix ();
        }
	}
	public bool IsTransitioningOff
	{
        get { return IsTransitionOff (_CurrentTransitionType); }
	}
	/// <summary>
	/// When idle, this starts fresh and runs one UpdateTransition step at once. During a
	/// transition, an outgoing request completes immediately, destroying the menu, and an incoming
	/// request is ignored.
	/// </summary>
	public void StartTransition(MenuTransitionType inTransitionType, float inDuration)
	{
		if (!IsTransitioning)
		{
            _CurrentTransitionMatrix = Matrix4x4.identity;
            _CurrentTransitionDuration = inDuration;
            _CurrentTransitionType = inTransitionType;
            _CurrentTransitionRatio = 0.0f;
            UpdateTransition ();
        }
		else if (IsTransitionOff(inTransitionType))
		{
            _CurrentTransitionType = inTransitionType;
            CompleteTransition();
        }
	}
    public BaseMenu StartTransitionToMenu(MenuTransitionType inTransitionType, float inDuration, BaseMenu inMenuPrefab)
    {
        return StartTransitionToMenu (inTransitionType, inDuration, inMenuPrefab.gameObject);
    }
    public BaseMenu StartTransitionToMenu(MenuTransitionType inTransitionType, float inDuration, string inNextMenuName)
    {
        return StartTransitionToMenu (inTransitionType, inDuration, SharedUI.Instance.GetMenu (inNextMenuName).gameObject);
    }
    public BaseMenu StartTransitionToMenu(MenuTransitionType inTransitionType, float inDuration, GameObject inMenuPrefab)
    {
        // The new menu is given the enum value one above inTransitionType; null is returned when
        // nothing starts.
        if ((_CurrentTransitionType == MenuTransitionType.None) && (inMenuPrefab != null))
        {
            StartTransition (inTransitionType, inDuration);
            BaseMenu theNewMenu = ((GameObject)Instantiate (inMenuPrefab)).GetComponent<BaseMenu> ();
            theNewMenu.StartTransition ((MenuTransitionType)((int)inTransitionType + 1), inDuration);
            return theNewMenu;
        }
        return null;
    }
    public virtual void Update ()
    {
        // Only NGUI menus advance here; other menus advance only when UpdateTransition is called
        // directly.
        if (_IsNGUI && _CurrentTransitionType != MenuTransitionType.None)
        {
            UpdateTransition ();
        }
    }
    protected void UpdateTransition()
	{
		if (_CurrentTransitionType != MenuTransitionType.None)
		{

            // With a 0.25 s duration and 0.05 s frames, the ratio grows by 0.2 per call and
            // reaches 1 after five calls. Mathf.Min clamps it to exactly 1, which the equality
            // test below relies on.
            _CurrentTransitionRatio = Mathf.Min (_CurrentTransitionRatio + GameClock.Instance.PausedDeltaTime / _CurrentTransitionDuration, 1.0f);
			switch (_CurrentTransitionType)
			{
			    case MenuTransitionType.ScrollOffToLeft:
                // Offsets are in reference units: at ratio 0.5, ScrollOffToLeft is at -320 and
                // ScrollInFromRight at +320, ending at -640 and 0.
                _CurrentTransitionMatrix [0, 3] = -640.0f * _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.ScrollInFromRight:
                _CurrentTransitionMatrix [0, 3] = 640.0f - 640.0f * _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.ScrollOffToRight:
                _CurrentTransitionMatrix [0, 3] = 640.0f * _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.ScrollInFromLeft:
                _CurrentTransitionMatrix [0, 3] = -640.0f + 640.0f * _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.ScrollOffToTop:
                _CurrentTransitionMatrix [1, 3] = -960.0f * _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.ScrollInFromTop:
                _CurrentTransitionMatrix [1, 3] = -960.0f + 960.0f * _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.FadeIn:
				_FadeColor.a = _CurrentTransitionRatio;
				break;
			    case MenuTransitionType.FadeOut:
				_FadeColor.a = 1.0f - _CurrentTransitionRatio;
				break;
            }
            if (_IsNGUI)
            {
                // This replaces the NGUI object's local position; the conversion drops the w
                // component.
                transform.localPosition = _CurrentTransitionMatrix.GetColumn (3);
            }
            if (_CurrentTransitionRatio == 1.0f)
            {
                CompleteTransition ();
            }
		}
	}
    protected virtual void HandleTransitionComplete (bool inIsVisible)
    {
    }
	/// <summary>
	/// Destroy takes effect later, so the reset and HandleTransitionComplete(false) still run on
	/// this instance. The matrix keeps its final offset.
	/// </summary>
	private void CompleteTransition()
	{
        bool theVisibleFlag = true;
        if (IsTransitioningOff)
        {
            theVisibleFlag = false;
            _HasTransitionedOff = true;
            Destroy (gameObject);
        }

		_CurrentTransitionRatio = 0.0f;
		_CurrentTransitionType = MenuTransitionType.None;
        HandleTransitionComplete (theVisibleFlag);
    }
    protected void ResetTransitionMatrix()
    {
        _CurrentTransitionMatrix = Matrix4x4.identity;
    }
    protected Matrix4x4 GetTransitionMatrix()
    {
        return _CurrentTransitionMatrix;
    }
    protected void DoBaseMenuGUI()
    {
        // The offset is applied before scaling, so it is measured in reference units on any
        // screen.
        GUI.matrix = ScaleMatrix * GetTransitionMatrix ();
        GUI.color = _FadeColor;
    }
    protected void DrawSolidBackground()
    {
        Color theColor;
        if (IsTransitioningOff)
        {
            // The alpha follows the ratio, rising while coming in and falling while going off; the
            // rect spans four reference widths centred on x 0.
            theColor = new Color (0, 0, 0, 1.0f - CurrentTransitionRatio);
        }
        else
        {
            theColor = new Color (0, 0, 0, CurrentTransitionRatio);
        }
        SharedUI.Instance.DrawColorRect (new Rect (-1280.0f, 0.0f, 2560.0f, 960.0f), theColor);
    }
    protected Vector2 GetPositionInMenuSpace(Vector2 inPosition)
    {
        // Screen y runs upward and GUI y downward, so y is flipped before the scale is undone: on
        // a 1280x1920 screen, (640, 1920) becomes (320, 0). The transition offset is not removed.
        inPosition.y = Screen.height - inPosition.y;
        return InvScaleMatrix.MultiplyPoint (inPosition);
	}
    virtual protected void UpdateMenuState ()
    {
    }
    virtual protected void UpdateFromMenuState ()
    {
    }
    /// <summary>
    /// The getter lets a subclass write its live state first, and the setter lets it apply the new
    /// state; direct access to the _MenuState field bypasses both hooks.
    /// </summary>
    public SavedMenuState MenuState
    {
        get
        {
            UpdateMenuState ();
            return _MenuState;
        }
        set
        {
            _MenuState = value;
            UpdateFromMenuState ();
        }
    }
    protected bool IsOkayToDoButtonAction
    {
        get { return !IsTransitioning && !PlatformServices.Instance.Ads.IsStaticAdShowing; }
    }
    protected bool IsTransitionOff(MenuTransitionType inType)
    {
        // Only these four count as outgoing; None and the others return false.
        switch (inType)
        {
        case MenuTransitionType.ScrollOffToLeft:
        case MenuTransitionType.ScrollOffToRight:
        case MenuTransitionType.ScrollOffToTop:
        case MenuTransitionType.FadeOut:
            return true;
        }
        return false;
    }
}
