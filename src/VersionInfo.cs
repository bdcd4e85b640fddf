/*
 * Builds a lazily created, process-wide record of build metadata from a "Version" text resource
 * parsed with SimpleJSON. JSONUtils fills this object's properties from that JSON, and fills a
 * VersionInfoConfig of service keys and feature flags from the nested "VersionConfig" object.
 * Without the resource, Version reads "Not Built", the store is Google Play, and Config stays
 * null. Reset drops the instance, so the next access to Instance reads the resource again.
 */
using UnityEngine;

/// <summary>
/// Every setter is private and nothing here assigns them; values come from the "VersionConfig"
/// JSON, and a key it lacks keeps null or false.
/// </summary>
public class VersionInfoConfig {
	public string Appsflyer {
	    get;
	    private set;
	}
	
	public string ChartboostId {
	    get;
	    private set;
	}
	
	public string ChartboostSignature {
	    get;
	    private set;
	}
	

    public string FyberId {
        get;
        private set;
    }
    
    public string FyberToken {
        get;
        private set;
    }
	
	public string FlurryKey {
		get;
		private set;
	}
	
	public string FlurryAdSpace {
		get;
		private set;
	}

	public string SponsorPay {
		get;
		private set;
	}

	public string BundleId {
        get;
        private set;
    }
    
    public string AppId {
        get;
        private set;
    }
    
    public string ApplovinKey {
        get;
        private set;
    }
	
	public string AdColonyKey {
		get;
		private set;
	}
	
	public string AdColonyZone {
		get;
		private set;
	}
	
	public string AdColonyVersionFormat {
		get;
		private set;
	}
	
	public string UnityAdsId {
		get;
		private set;
	}
	
	public string UnityAdsZone {
		get;
		private set;
	}
	
	public string VungleId {
		get;
		private set;
	}
	
	public string PSDKConfigFileName {
		get;
		private set;
	}
	
    public string AmazonAdKey {
        get;
        private set;
    }
    
    public bool DoesSupportFacebook {
        get;
        private set;
    }

    public bool DoesSupportPushwoosh {
        get;
        private set;
    }
}

public class VersionInfo {
    static VersionInfo _Instance;

    VersionInfo() {
        TextAsset versionInfoTextAsset = Resources.Load<TextAsset>("Version");
        if (versionInfoTextAsset != null) {
            // The "as" cast gives null when the JSON root is not an object.
            SimpleJSON.JSONClass json = (SimpleJSON.JSON.Parse(versionInfoTextAsset.text, "Version")) as SimpleJSON.JSONClass;
            JSONUtils.LoadFieldsAndPropertiesFromJSON(this, json);

            // Created even when "VersionConfig" is absent, so Config is never null once the
            // resource exists.
            Config = new VersionInfoConfig();
            SimpleJSON.JSONClass configJson = null;
            if (json.TryGetValue("VersionConfig", out configJson)) {
                JSONUtils.LoadFieldsAndPropertiesFromJSON(Config, configJson);
            }
        } else {
            // RevisionNumber, BuildDate and Config stay null in this fallback.
            Version = "Not Built";
            PlatformAppStore = PlatformAppStore.GooglePlayStore;
        }
    }

    public string Version {
        get;
        private set;
    }
    
    public string RevisionNumber {
        get;
        private set;
    }
    
    public string BuildDate {
        get;
        private set;
    }
    
    public PlatformAppStore PlatformAppStore {
        get;
        private set;
    }

    public VersionInfoConfig Config {
        get;
        private set;
    }
    
    public string AllData {
        // Joins the fields with newlines and writes the store as its enum number, not its name.
        get { return Version + "\n" + RevisionNumber + "\n" + BuildDate + "\n" + (int)PlatformAppStore; }
    }

    #region singleton magic!

    public static VersionInfo Instance {
        get {
            // The first access loads and parses the resource; later calls reuse the result until
            // Reset.
            if (_Instance == null) {
                _Instance = new VersionInfo();
            }
            return _Instance;
        }
    }

    public static void Reset() {
        // This is used by downloading once new assets get unzipped!
        _Instance = null;
    }

    #endregion singleton magic!
}
