/*
 * Serves translated strings from a key-value table read out of a text asset for the current
 * language. The manager is an asset loaded from Resources the first time Instance is read. Init
 * then maps each supported language to its file name and picks a language from the system, an
 * editor override or an Android locale lookup. ParseLocalizationFile turns the file into the
 * dictionary that GetString, and the LM.Localize shorthand, read from. Debug builds compare the
 * chosen table against English and log any missing keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class LM {
  static public string Localize( string inString ) {
    return LocalizationManager.Instance.GetString( inString );
  }
}

public class LocalizationManager : ScriptableObject {
  [Serializable]
  public class LanguageFileNamePairing {
    public SystemLanguage Language;
    public string LanguageFileName;
  }

  /// <summary>
  /// Each language may appear only once, since Init adds them to a dictionary with Add, which
  /// throws on a repeated key.
  /// </summary>
  [SerializeField] private List<LanguageFileNamePairing> _SupportedLanguagesAndFileNames = new List<LanguageFileNamePairing>();

  private Dictionary<SystemLanguage, string> _LanguageFileDictionary = new Dictionary<SystemLanguage, string>();
  /// <summary>
  /// Replaced as a whole whenever a language is set up.
  /// </summary>
  private Dictionary<string, string> _CurrentLanguageDictionary = new Dictionary<string, string>();

  private static LocalizationManager _Instance = null;
  public static LocalizationManager Instance {
    get {
      // The first read loads and initialises the asset; later reads return the same instance.
      if (_Instance == null) {
        _Instance = Resources.Load( "LocalizationManager" ) as LocalizationManager;
        _Instance.Init();
      }
      return _Instance;
    }
  }

  public bool IsAsian { get; private set; }

  /// <summary>
  /// The body is empty; reaching it through Instance is what triggers the load.
  /// </summary>
  public void EnsureLoaded(){}

  public SystemLanguage CurrentLanguage { get; private set; }

  private void Init() {
    foreach ( LanguageFileNamePairing languageFile in _SupportedLanguagesAndFileNames ) {
      _LanguageFileDictionary.Add( languageFile.Language, languageFile.LanguageFileName );
    }

    SetupLocalizationFromApplicationSystemLanguage();
  }

  public void SetupLocalizationFromLanguage( SystemLanguage inLanguage ) {
    string languageFileName = string.Empty;
    // A language with no file falls back to the English file, but CurrentLanguage below still
    // records the requested language.
    if ( !_LanguageFileDictionary.TryGetValue( inLanguage, out languageFileName ) ) {
      if ( !_LanguageFileDictionary.TryGetValue( SystemLanguage.English, out languageFileName ) ) {
        Debug.LogError( "Localization manager has no files supporting target language or ENGLISH?!" );
      }
    }

    CurrentLanguage = inLanguage;
    TextAsset localizationData = Resources.Load( languageFileName, typeof( TextAsset ) ) as TextAsset;
    _CurrentLanguageDictionary = ParseLocalizationFile( localizationData.text );

    if ( Debug.isDebugBuild ) {
      VerifyAllKeysPresent();
    }

    // True only for Chinese and Korean.
    IsAsian = CurrentLanguage == SystemLanguage.Chinese || CurrentLanguage == SystemLanguage.Korean;
  }

  /// <summary>
  /// Checks one direction only: keys in English but absent from the current table are listed, one
  /// per line, in a single error; extra keys in the current table are not reported.
  /// </summary>
  private void VerifyAllKeysPresent() {
    string missingKeys = string.Empty;

    // Parse the english language only
    string languageFileName = _LanguageFileDictionary[ SystemLanguage.English ];
    TextAsset localizationData = Resources.Load( languageFileName, typeof( TextAsset ) ) as TextAsset;
    Dictionary<string, string> EnglishLanguageDictionary = ParseLocalizationFile( localizationData.text );

    foreach ( KeyValuePair<string, string> keyValuePair in EnglishLanguageDictionary ) {
      string value;

      string key = keyValuePair.Key;
      if ( !_CurrentLanguageDictionary.TryGetValue( key, out value ) ) {
        // This key doesn't exist in the current language file
        missingKeys += key + "\n";
      }
    }

    if ( !string.IsNullOrEmpty( missingKeys ) ) {
      Debug.LogError( "Language " + CurrentLanguage + " is missing keys: \n" + missingKeys );
    }
  }

  private Dictionary<string, string> ParseLocalizationFile( string inLocalizationData ) {
    Dictionary<string,string> result = new Dictionary<string,string>();

    // Entries are separated by ';', not by line breaks, so an entry may span lines; lineCount
    // counts non-empty entries, so error messages give the entry number.
    string[] languageData = inLocalizationData.Split(';');
    int lineCount = 1;
    foreach (string unsanitizedPair in languageData)
    {
      string pair =  unsanitizedPair.Trim();

      if ( string.IsNullOrEmpty( pair ) ) { continue; }

      string[] components = pair.Split('=');
      if ( components.Length < 2 ) {
        Debug.LogError( "Line " + lineCount + ": Bad parse of localization key / value with key " + pair + " are you missing an \"=\" sign in your pair?" );
        lineCount++;
        continue;
      } else if ( components.Length > 2 ) {
        // this string probably had an = in it put it back
        // Parse through....
        for ( int i=2; i<components.Length; i++ ) {
          components[1] += "=";
          components[1] += components[i];
        }
      }

      string key = components[0];
      key = key.Replace("\"", string.Empty );
      key = key.Replace("\n", string.Empty );
      key = key.Trim();
      
      string value = components[1];
      // Drops the first character after '=', then strips all quotes and turns the two-character
      // sequence \n into a real newline. Example: "greet" = "x=y" splits into three pieces that
      // rejoin as a space followed by "x=y", the first character is dropped and the quotes
      // removed, giving key greet and value x=y.
      if ( value.Length > 0 ) { value = value.Remove(0,1); }
      value = value.Replace("\"", string.Empty);
      value = value.Replace("\\n", "\n");

      // On a duplicate key the first value is kept and an error is logged.
      if ( result.ContainsKey( key ) ) {
        Debug.LogError( "Duplicate Key: " + key + " in localization file." );
      } else {
        result.Add( key, value );
      }

      lineCount++;
    } 
    return result;
  }

  public void SetupLocalizationFromApplicationSystemLanguage() {
    SystemLanguage preferredLanguage = Application.systemLanguage;

    // The override applies only in the editor and only when it is set to something other than
    // Unknown.
    if ( Application.isEditor && CheatManager.Instance.OverrideLanguage != SystemLanguage.Unknown ) {
      preferredLanguage = CheatManager.Instance.OverrideLanguage;
    }

    // there's this android bug where we can't get system language
    // correctly, so let's use this little hack to get the system
    // lang correctly.
    if ( preferredLanguage == SystemLanguage.Unknown ) {
      Debug.Log( "Making fancy android system call to get language" );
      using (AndroidJavaClass jc = new AndroidJavaClass("java.util.Locale"))
      {
        using (AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault"))
        using (AndroidJavaObject englishLocale = jc.GetStatic<AndroidJavaObject>("ENGLISH"))
        {
          // Asking with the English locale gives the language name in English, such as French,
          // which is accepted only if it matches a SystemLanguage name exactly; otherwise the
          // language stays Unknown and the English file is used.
          string lang = jo.Call<string>("getDisplayLanguage", englishLocale);
          Debug.Log( "Fancy call says language is " + lang );
          
          if ( Enum.IsDefined( typeof( SystemLanguage ), lang ) )
          {
            preferredLanguage = (SystemLanguage)Enum.Parse(typeof (SystemLanguage), lang);
          }
        }
      }
    }

		Debug.Log("Setting up localization for: " + preferredLanguage);
    SetupLocalizationFromLanguage( preferredLanguage );
  }

  public string GetString( string inKey ) {
    string result = string.Empty;

    // A null or empty key returns an empty string without logging.
    if ( string.IsNullOrEmpty( inKey ) ) {
      return result;
    }

    // A missing key is logged and the method returns null, because TryGetValue overwrites result
    // with its default.
    if ( !_CurrentLanguageDictionary.TryGetValue( inKey, out result ) ) {
      Debug.LogError( "Unable to get localized string for key: " + inKey );
    }

    return result;
  }
} //LocalizationManager
