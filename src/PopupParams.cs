/*
 * Holds the settings for one popup. The default constructor fills in defaults through Reset; the
 * JSON constructor fills properties from a node and then localizes any non-empty texts.
 */
using UnityEngine;
using SimpleJSON;

public class PopupParams {
	// default constructor
	public PopupParams()
	{
		Reset();
	}
	
	// constructor using preset json node
	public PopupParams(JSONClass inNode)
	{
        // Reset is not called here, so any property missing from the JSON keeps its type default.
        // For example, ShouldDarkenBackground stays false. Slide-in audio is set to true first so
        // the JSON can still override it.
        ShouldPlaySlideInAudio = true;
		JSONUtils.LoadFieldsAndPropertiesFromJSON(this, inNode);
		
		// Null or empty texts are left as they are and are not localized.
		if (!string.IsNullOrEmpty(Header))
		{
			Header	= LM.Localize(Header);
		}
		if (!string.IsNullOrEmpty(Prompt))
		{
			Prompt	= LM.Localize(Prompt);
		}
		if (!string.IsNullOrEmpty(Option0))
		{
			Option0	= LM.Localize(Option0);
		}
		if (!string.IsNullOrEmpty(Option1))
		{
			Option1	= LM.Localize(Option1);
		}
	}
	
	// variables
	public Vector3 PositionOverride { get; set; }
	public string HeaderColor { get; set; }
	public string Header { get; set; }
	public string Prompt { get; set; }
	public string Option0 { get; set; }
	public string Option1 { get; set; }
	public bool ShouldDarkenBackground { get; set; }
	public bool ShouldPause { get; set; }
	public bool ShouldShowDancingArrow { get; set; }
	public bool ShouldFormatPromptWithTimeUntilTomorrow { get; set; }
    public bool ShouldPlaySlideInAudio { get; set; }

	public void Reset()
	{
		ShouldPause 				= false;
		ShouldDarkenBackground		= true;
		PositionOverride			= Vector3.zero;
		HeaderColor					= null;
		Header						= null;
		Prompt						= null;
		Option0						= null;
		Option1						= null;
        ShouldPlaySlideInAudio      = true;

	}	
}
