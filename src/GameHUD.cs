/*
 * Draws the in-game HUD each frame on a fixed 640 by 960 design canvas: pause button, coin count,
 * heart meter, score with its multiplier badge, and a fading damage flash. Start builds the screen
 * scale matrices, lays out the flash rectangles and registers every texture it draws with the
 * HUDBatcher singleton, because the batcher silently skips textures it was never given. Update
 * advances the combo display and then calls DrawHUD, which emits quads through HUDBatcher instead
 * of drawing directly. Only the damage flash appears until SetNewPlayer supplies a player, and
 * HandleClick maps taps back into design space to open the pause menu.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections.Generic;

public class GameHUD : MonoBehaviour
{
	public bool ShouldOverrideInvulnerableHeartDrawing;
	private Player _Player;
	
	/// <summary>
	/// Maps 640x960 design units to screen pixels; the inverse below maps taps back into design
	/// units.
	/// </summary>
	private Matrix4x4 _ScaleMatrix;
	private Matrix4x4 _InvScaleMatrix;
	
	//Damage Flash
	private DamageFlashType _DamageFlashType;
	/// <summary>
	/// Flash strength from 1 down to 0, used directly as the flash alpha; nothing is drawn once it
	/// reaches 0.
	/// </summary>
	private float _DamageFlashRemaining;
	/// <summary>
	/// Alpha lost per second, the reciprocal of the duration passed to PlayDamageFlash.
	/// </summary>
	private float _DamageFlashFadeSpeed;
	/// <summary>
	/// Border and full-screen flash rectangles in design units, fixed once by InitDamageFlash.
	/// </summary>
	private Rect _LeftDamageFlashRect;
	private Rect _TopDamageFlashRect;
	private Rect _RightDamageFlashRect;
	private Rect _BottomDamageFlashRect;
	private Rect _FullScreenDamageFlashRect;
	
	[SerializeField]
	private GUIStyle _ScoreStyle;
	[SerializeField]
	private Texture2D _ScoreMultiplierTexture;
	
	[SerializeField]
	private GUIStyle _CoinCounterStyle;
	[SerializeField]
	private Texture2D _CoinTexture;
	
	[SerializeField]
	private Texture2D _HeartEmpty;
	[SerializeField]
	private Texture2D _HeartFull;
	[SerializeField]
	private Texture2D _HeartHalfFull;
	[SerializeField]
	private Texture2D _HeartHalfEmpty;
	[SerializeField]
	private Texture2D _HeartInvulnerableFull;
	[SerializeField]
	private Texture2D _HeartInvulnerableHalfFull;
	
	[SerializeField]
	private Texture2D _PauseButton;
	
	[SerializeField]
    private ComboDisplay _ComboDisplay;
	
	// Damage Flash
	private Color _DamageFlashColor = new Color(1, 1, 1, 1);
	[SerializeField]
	private RectOffset _DamageFlashInsets;
	
	[SerializeField]
	private Texture2D _LeftDamageFlashTexture;
	[SerializeField]
	private Texture2D _TopDamageFlashTexture;
	[SerializeField]
	private Texture2D _RightDamageFlashTexture;
	[SerializeField]
	private Texture2D _BottomDamageFlashTexture;
	
	[SerializeField]
	private Rect _ScoreMultiplierRect = new Rect(0,0,100,32);
	[SerializeField]
	private Rect _ScoreRect = new Rect(0.0f, 0, 100, 32);
	[SerializeField]
	private Rect _CoinCounterRect = new Rect(300, 36, 132, 36);
	
	[SerializeField]
	private Vector2 _HeartMeterTopLeft = new Vector2(0, 0);
	[SerializeField]
	private Vector2 _HeartSize = new Vector2(32, 32);
	
	[SerializeField]
	private Rect _PauseButtonRect = new Rect(0, 0, 32, 32);
	
	/// <summary>
	/// Reused every frame to hold the coin string so CalcSize can measure it.
	/// </summary>
	private GUIContent _CoinCountContent = new GUIContent();
	
	[SerializeField]
	private MissionToastCacher _MissionToastCacherPrefab;
	/// <summary>
	/// Textures taken from the spawned MissionToastCacher; null until Start runs.
	/// </summary>
	private List<Texture2D> _CompletedMissionTextures;
	public bool ShouldShow
    {
        get;
        set;
    }
	
	public bool ShouldShowScore
    {
        get;
        set;
    }
	
	public Matrix4x4 ScaleMatrix
	{
		get
		{
			return _ScaleMatrix;
		}
	}
	
	public Matrix4x4 InvScaleMatrix
	{
		get
		{
			return _InvScaleMatrix;
		}
	}
	
	// Use this for initialization
	void Start ()
	{		
		ShouldShow = true;
		ShouldShowScore = true;
		
		// Ratios of the real screen to the design size; a 1280x1920 screen gives 2 and 2, a
		// 750x1334 screen about 1.17 and 1.39.
		float	xScale = Screen.width/640.0f,
				yScale = Screen.height/960f;
		
		_ScaleMatrix = Matrix4x4.Scale(new Vector3(xScale, yScale, 1));
		_InvScaleMatrix = _ScaleMatrix.inverse;
		
		// Damage Flash
		InitDamageFlash();

		// The combo display is handed the screen-to-design matrix.
		_ComboDisplay.Init(_InvScaleMatrix);
		
		//Pack textures for HUDBatcher
		HUDBatcher.Instance.AddTexture(_PauseButton);
		HUDBatcher.Instance.AddTexture(_HeartInvulnerableFull);
		HUDBatcher.Instance.AddTexture(_HeartInvulnerableHalfFull);
		HUDBatcher.Instance.AddTexture(_HeartFull);
		HUDBatcher.Instance.AddTexture(_HeartEmpty);
		HUDBatcher.Instance.AddTexture(_HeartHalfFull);
		HUDBatcher.Instance.AddTexture(_HeartHalfEmpty);
		
		HUDBatcher.Instance.AddTexture(_CoinTexture);
		
		HUDBatcher.Instance.AddTexture(_ScoreMultiplierTexture);
		// The score font's texture is registered too, since HUDBatcher.DrawText cuts each glyph
		// from it and skips glyphs whose texture is unknown.
		HUDBatcher.Instance.AddTexture((Texture2D)_ScoreStyle.font.material.mainTexture);
		
		// Spawns the cacher from its prefab and keeps its texture list for
		// GetCompletedMissionTexture.
		MissionToastCacher missionToastCacher = ((GameObject) Instantiate( _MissionToastCacherPrefab.gameObject )).GetComponent<MissionToastCacher>();
		_CompletedMissionTextures = missionToastCacher.Textures;
	}
    
    // Update is called once per frame
    void Update()
    {
        ComboDisplay.Update();
        DrawHUD();
    }
	
	public void SetNewPlayer(Player inPlayer)
	{		
		_Player = inPlayer;
		_Player.HUD = this;
	}
	
	/// <summary>
	/// Restarts the flash at full strength, replacing any flash still fading; inDuration is the
	/// fade time in seconds and must be positive, e.g. 0.5 gives a fade speed of 2 per second.
	/// </summary>
	public void PlayDamageFlash(DamageFlashType inDamageFlashType, float inDuration)
	{
		_DamageFlashRemaining = 1;
		_DamageFlashFadeSpeed = 1 / inDuration;
		_DamageFlashType = inDamageFlashType;
	}
	
	public Texture2D GetCompletedMissionTexture( int inIndex )
	{
        // Returns null for an index past the list or before Start has filled the list.
        if(_CompletedMissionTextures != null && _CompletedMissionTextures.Count > inIndex)
        {
			return _CompletedMissionTextures[ inIndex ];		
        }
        
        return null;
	}
	
	public bool HandleClick( Vector2 inScreenPos )
	{	
		// Converts screen pixels to design units, then flips y to count from the top like the HUD
		// rects; on a 1280x1920 screen a tap at (100, 1900) becomes (50, 10).
		Vector3 clickPos = InvScaleMatrix.MultiplyPoint(inScreenPos);
		clickPos.y = 960 - clickPos.y;
        
		// Only the top-left 200 by 96 design area is hit-tested; true means the tap was consumed
		// by opening the pause menu.
		if(clickPos.y < 96)
		{
			if(clickPos.x < 200)
			{
				// Before the initial tutorial is passed the pause button is not drawn, so taps
				// here fall through.
				if(!PersistentPlayerData.Instance.HasPassedInitialTutorial)
                    return false;
                
                if( NGUIGameHUD.Instance != null)
                {
					NGUIGameHUD.Instance.PauseWithMenu();
                	return true;
                }
                else
                {
					return false;
                }
        	}
		}
	
		return false;
	}
	
	private void DrawHUD()
	{
		// Nothing is drawn while hidden or while the game clock is paused.
		if(ShouldShow && !GameClock.Instance.IsPaused)
		{
			if(_Player != null)
			{
				// A dead player keeps the score but loses the pause button, coins and hearts.
				if(_Player.IsDead == false)
				{
					DrawPauseButton();
					DrawCoinCount();
					DrawHealth();
				}
				
				if(ShouldShowScore)
				{
					DrawScore();
				}
			}
			
			// Drawn even with no player set, so a running fade still completes.
			DrawDamageFlash();
		}
	}
	
	private void DrawPauseButton()
	{		
		if(PersistentPlayerData.Instance.HasPassedInitialTutorial)
		{
			HUDBatcher.Instance.DrawTexture(_PauseButton, _PauseButtonRect, Color.white);			
		}
	}
	
	private void DrawScore()
	{
		// n0 gives group separators and no decimals, e.g. 1234567 becomes "1,234,567" in an
		// English culture.
		string score = _Player.Score.ToString("n0");
		
        HUDBatcher.Instance.DrawText(_ScoreStyle.font, 
            score,
            _ScoreRect, 
            _ScoreStyle.normal.textColor);
		
		if(MaxAxeGame.Instance.Player.OverallScoreMultiplier > 1)
		{
            Rect mulRect = _ScoreMultiplierRect;
            
	        // Moves the badge 20 units per character the score string is short of 9; a
	        // six-character score such as "12,345" moves it 60 units right, longer strings move it
	        // left.
	        int scoreLength = 9 - score.Length;
	        mulRect.x += 20 * scoreLength;
        
			HUDBatcher.Instance.DrawTexture(_ScoreMultiplierTexture, 
                mulRect);
		}
	}
	
	public void DrawMotionControl()
	{
		GUI.Label(new Rect(40, 250, 300, 32), string.Format("Tilt: {0}", TiltController.Instance.TiltAngle));
	}
	
	private void DrawDamageFlash()
    {
		if(_DamageFlashRemaining > 0)
		{
			// Fades by elapsed time times fade speed and clamps at 0; with a 0.5 second duration a
			// 60 fps frame removes about 0.033.
			_DamageFlashRemaining -= Time.deltaTime * _DamageFlashFadeSpeed;
			if(_DamageFlashRemaining < 0)
			{
				_DamageFlashRemaining = 0;
			}
			_DamageFlashColor.a = _DamageFlashRemaining;
			
			switch(_DamageFlashType)
			{
				case DamageFlashType.Borders:
				{
					HUDBatcher.Instance.DrawTexture(_LeftDamageFlashTexture, _LeftDamageFlashRect, _DamageFlashColor);
					HUDBatcher.Instance.DrawTexture(_TopDamageFlashTexture, _TopDamageFlashRect, _DamageFlashColor);
					HUDBatcher.Instance.DrawTexture(_RightDamageFlashTexture, _RightDamageFlashRect, _DamageFlashColor);
					HUDBatcher.Instance.DrawTexture(_BottomDamageFlashTexture, _BottomDamageFlashRect, _DamageFlashColor);
					break;
				}
				case DamageFlashType.FullScreen:
				{
					// Full-screen mode stretches the top border texture over the whole canvas.
					HUDBatcher.Instance.DrawTexture(_TopDamageFlashTexture, _FullScreenDamageFlashRect, _DamageFlashColor);
					break;
				}
			}
		}
    }
	
	private void DrawCoinCount()
    {
        _CoinCountContent.text = _Player.CurrencyBank.GoldString;
        
        Vector2 length = _CoinCounterStyle.CalcSize(_CoinCountContent);
        
        HUDBatcher.Instance.DrawText(_CoinCounterStyle.font, 
            _CoinCountContent.text,
			_CoinCounterRect, 
            _CoinCounterStyle.normal.textColor);
		
		// The icon is a square as tall as the counter rect at its right end, then offset by the
		// text width plus 5 leftward and 25 down so it sits before the right-aligned text; with
		// the default rect (300, 36, 132, 36) the square starts at x 396 before the offset.
		Rect coinRect = new Rect(_CoinCounterRect);
		coinRect.x = coinRect.xMax - coinRect.height;
		coinRect.width = Mathf.Min(coinRect.width, coinRect.height);
		coinRect = UIUtils.GetOffsetRect( coinRect, new Vector2( -length.x - 5, 25 ) );
		
		HUDBatcher.Instance.DrawTexture(_CoinTexture, coinRect);
    }
	
	private void DrawHealth()
	{
		RunningMount mount = _Player.Mount;
		// Hearts are hidden while the player rides a mount.
		if(mount == null)
		{
			DrawHealth(_Player.Invulnerability.ShouldHeartsDrawInvulnerable, 
					    _Player.Health, 
					    _Player.MaxHealth);
		}
	}
	
	/// <summary>
	/// Draws one heart per 2 health points, spaced by the heart width plus 1, with an odd final
	/// point as a half heart. For max 5 and health 3: pair 0 is full, pair 2 is an empty heart
	/// overlaid with the half-full texture, and the trailing half is half-empty because health is
	/// below max. In the invulnerable state all hearts for the player's maximum are drawn full
	/// whatever the current health.
	/// </summary>
	private void DrawHealth( bool inShoulDrawInvulnerable, int inHealth, int inMaxHealth )
	{
		Rect meterRect = new Rect(_HeartMeterTopLeft.x, _HeartMeterTopLeft.y, _HeartSize.x, _HeartSize.y);
		if(_Player.Invulnerability.ShouldHeartsDrawInvulnerable)
		{
			int playerMaxHealth = _Player.MaxHealth;
			
			int healthLimit = playerMaxHealth & ~1;//Round down to the nearest even multiple of 2
			for(int i = 0; i < healthLimit; i+=2)
			{
				HUDBatcher.Instance.DrawTexture(_HeartInvulnerableFull, meterRect);
				meterRect.x += _HeartSize.x + 1;
			}
			
			// An odd maximum leaves one half heart after the full ones.
			if((playerMaxHealth & 1) == 1)
			{
				HUDBatcher.Instance.DrawTexture(_HeartInvulnerableHalfFull, meterRect);		
			}	
		}
		else
		{
			//Round down to the nearest even multiple of 2
			int healthLimit = inMaxHealth & ~1;
			for(int i = 0; i < healthLimit; i+=2)
			{
				if(inHealth > (i + 1))
				{
					HUDBatcher.Instance.DrawTexture(_HeartFull, meterRect);
				}
				else if(inHealth > i)
				{
					HUDBatcher.Instance.DrawTexture(_HeartEmpty, meterRect);
					HUDBatcher.Instance.DrawTexture(_HeartHalfFull, meterRect);
				}
				else
				{
					HUDBatcher.Instance.DrawTexture(_HeartEmpty, meterRect);
				}
				
				meterRect.x += _HeartSize.x + 1;
			}
				
			if((inMaxHealth & 1) == 1)
			{
				// The trailing half heart counts as full only when health equals the maximum.
				if(inHealth == inMaxHealth)
				{
					HUDBatcher.Instance.DrawTexture(_HeartHalfFull, meterRect);
				}
				else
				{
					HUDBatcher.Instance.DrawTexture(_HeartHalfEmpty, meterRect);
				}
			}
		}
	}
	
	private void InitDamageFlash()
	{
		// Side bars start 1 unit beyond the left and right canvas edges.
		float overdraw = 1;
		// Past 640 pixels wide the top and bottom bars are widened and shifted left by the excess;
		// at a width of 768 they span 896 units starting at -128.
		float screenWidth = Screen.width > 640 ? Screen.width + (Screen.width - 640) : 640;
		float xOffset = Screen.width > 640 ? 640 - Screen.width : 0;
		
		_LeftDamageFlashRect = new Rect(-overdraw, 0, _DamageFlashInsets.left, 960);
		_TopDamageFlashRect = new Rect(xOffset, 0, screenWidth, _DamageFlashInsets.top);
		_RightDamageFlashRect = new Rect(640 - _DamageFlashInsets.right + overdraw, 0, _DamageFlashInsets.right, 960);
		_BottomDamageFlashRect = new Rect(xOffset, 960 - _DamageFlashInsets.bottom, screenWidth, _DamageFlashInsets.bottom);
		
		_FullScreenDamageFlashRect = new Rect(0, 0, 640, 960);
		
		//Pack textures for HUDBatcher
		HUDBatcher.Instance.AddTexture(_LeftDamageFlashTexture);
		HUDBatcher.Instance.AddTexture(_TopDamageFlashTexture);
		HUDBatcher.Instance.AddTexture(_RightDamageFlashTexture);
		HUDBatcher.Instance.AddTexture(_BottomDamageFlashTexture);
	}
    
    public ComboDisplay ComboDisplay
    {
        get { return _ComboDisplay; }
    }
}
