/*
 * Coordinates a set of HUDChoiceButtons looked up by GameObject name. Shown choices are also
 * stored in the game's HUDChoiceCache, so a controller that wakes re-shows cached choices at once
 * and deactivates the rest; hiding clears every button's cache entry, including the chosen one. In
 * the NGUIGameHUD scene a test loop offers two choices 5 seconds after start and again 5 seconds
 * after each pick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUDChoiceController : MonoBehaviour
{
	[SerializeField]
	private HUDChoiceButton[] _ChoiceButtons;
	private HUDChoiceCache _HUDChoiceCache;
	
	private Dictionary<string, HUDChoiceButton> _ChoiceButtonsByName = new Dictionary<string, HUDChoiceButton>();

	public struct ChoiceData
	{
		public Texture Texture;
		public Action OnPressed;

        public ChoiceData(Texture inTexture, Action inOnPressed)
        {
            Texture = inTexture;
            OnPressed = inOnPressed;
        }
	}
	
	public void Awake()
	{
		MaxAxeGame game = MaxAxeGame.Instance;
		if(game != null)
		{
			_HUDChoiceCache = game.HUDChoiceCache;
		}

		BuildChoiceButtonMap();
	}
	
	public void Start()
	{
		if(Application.loadedLevelName == "NGUIGameHUD")
        {
			Invoke("TestShowChoices", 5);
		}
	}
	
	public void ShowChoice( string inName, ChoiceData inChoiceData )
	{
		if(_HUDChoiceCache != null)
		{
			_HUDChoiceCache.CacheChoice(inName, inChoiceData);
		}
	
		// inName must match a button's GameObject name, otherwise the lookup throws
		// KeyNotFoundException.
		_ChoiceButtonsByName[inName].Show(inChoiceData, false);
	}
	
	public void HideChoices( HUDChoiceButton inExcept )
	{
		for(int i = 0, count = _ChoiceButtons.Length; i < count; i++)
		{
			HUDChoiceButton tentativeChoice = _ChoiceButtons[i];
			if(tentativeChoice != inExcept)
			{
				tentativeChoice.Hide();
			}
		
			if(_HUDChoiceCache != null)
			{
				_HUDChoiceCache.ClearChoice(tentativeChoice.name);
			}	
		}
	}
	
	/// <summary>
	/// Selects a choice without a press, so the choice's OnPressed callback is not run.
	/// </summary>
	public void ForceChoiceSelection( string inName )
	{
		HUDChoiceButton button = _ChoiceButtonsByName[inName];
        HideChoices(button);
		button.ActSelected();
	}
	
	public void HandleChoice( HUDChoiceButton inChoiceButton )
	{
		HideChoices(inChoiceButton);
	}
	
	private void BuildChoiceButtonMap()
	{
		for(int i = 0, count = _ChoiceButtons.Length; i < count; i++)
		{
			HUDChoiceButton button = _ChoiceButtons[i];
			string name = button.name;
			// Buttons sharing a name leave only the last one in the map.
			_ChoiceButtonsByName[name] = button;
        
			ChoiceData choiceData;
			if(_HUDChoiceCache != null
				&& _HUDChoiceCache.TryGetChoice(name, out choiceData))
			{
				button.Show(choiceData, true);
			}
			else
			{
				button.gameObject.SetActive(false);
			}
		}
	}
	
	private void TestShowChoices()
	{		
		ShowChoice("LeftChoiceButton", 
			new ChoiceData(Resources.Load<Texture>("Mission_Gems1"), 
				TestHandleChoice));
		ShowChoice("RightChoiceButton", 
			new ChoiceData(Resources.Load<Texture>("Mission_Mushroom2"), 
				TestHandleChoice));
	}
	
	private void TestHandleChoice()
	{
		Debug.Log("Action!");
		Invoke("TestShowChoices", 5);
	}
}
