/*
 * Sets the text of a label, or the sprite name of a sprite, on the same object to the localized
 * value of key. This happens in Start and on every later enable.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/NORVEVOLocalize")]
[RequireComponent(typeof(UIWidget))]
public class UINSELocalize : MonoBehaviour
{
	public string key;
	private bool mStarted = false;
	private SystemLanguage mLanguage = SystemLanguage.Unknown;

    void OnEnable()
    {
        if (mStarted)
        {
            Localize();
        }
    }

    void Start()
    {
        mStarted = true;
        Localize();
    }

	public void Localize ()
	{
		UIWidget widget = GetComponent<UIWidget>();
		UILabel lbl = widget as UILabel;
		UISprite sp = widget as UISprite;
		
		// On the first run with no key, the label's existing text becomes the key, so text entered
		// in the editor serves as the lookup key.
		if (mLanguage == SystemLanguage.Unknown && string.IsNullOrEmpty(key) && lbl != null)
		{
			key = lbl.text;
		}
		
		string val = string.IsNullOrEmpty(key) ? string.Empty : LM.Localize(key);
        SystemLanguage currentLanguage = LocalizationManager.Instance.CurrentLanguage;

		if (lbl != null)
        {
            // When the label belongs to an input field, the value goes to the input's default text
            // instead of the label text.
            UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
			if (input != null && input.label == lbl)
            {
            	input.defaultText = val;
            }
            else
            {
                lbl.text = val;
            }

            //if we're switching to asian we need to update the font!
            if (LocalizationManager.Instance.IsAsian)
            { 
                // Switches the label's font to the shared Asian font only while an Asian language
                // is active.
                lbl.trueTypeFont = SharedUI.Instance.AsianFont;
            }
        }
		else if (sp != null)
        {
			// For a sprite, the localized value is used as a sprite name, and the sprite is
			// resized to its pixel size.
			sp.spriteName = val;
            sp.MakePixelPerfect();
        }

		mLanguage = currentLanguage;
	}
}
