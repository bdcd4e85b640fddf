/*
 * Holds a Required and a Requested version string, filled either from a JSON object through
 * JSONUtils or directly, and GetAsJSON writes them back under keys with the same names.
 */
using UnityEngine;
using SimpleJSON;

public class AppropriateVersionInfo {
  public string Required { get; private set; }
  public string Requested { get; private set; }

  public AppropriateVersionInfo (JSONClass inJSON) {
    JSONUtils.LoadFieldsAndPropertiesFromJSON(this, inJSON);
  }

  public AppropriateVersionInfo (string inRequired, string inRequested) {
    Required = inRequired;
    Requested = inRequested;
  }

  public JSONClass GetAsJSON () {
    JSONClass json = new JSONClass();
    json["Required"] = Required;
    json["Requested"] = Requested;
    return json;
  }
}
