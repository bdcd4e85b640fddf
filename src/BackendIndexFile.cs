/*
 * Checks a signed index text and, once the signature holds, reads its first line as JSON version
 * info and each later line as a tab-separated resource entry. Each entry holds a name, an integer
 * modified time and a URL. Lines that do not form an entry are skipped, so a blank trailing line
 * has no effect.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class BackendIndexFile {
  private List<Element> _Elements = new List<Element>();

  /// <summary>
  /// Wraps the live list read-only, so callers can read entries but cannot add or remove them.
  /// </summary>
  public ReadOnlyCollection<Element> Elements {
    get { return _Elements.AsReadOnly(); }
  }

  public AppropriateVersionInfo AppropriateVersionInfo {get; private set; }

  /// <summary>
  /// The first line is the signature over the trimmed rest of the text; nothing is parsed until it
  /// checks out. Text with no newline is rejected.
  /// </summary>
  public static bool TryParse (string inText, out BackendIndexFile outBackendIndexFile) {
    int firstLineEnd = inText.IndexOf('\n');
    if (firstLineEnd < 0) {
      outBackendIndexFile = null;
      return false;
    }
    string signature = inText.Substring(0, firstLineEnd).Trim();
    string restOfText = inText.Substring(firstLineEnd + 1).Trim();
    // On failure an analytics event and an error log are sent, and no output is built.
    if (!DataSigner.Instance.IsSignatureValid(restOfText, signature, DataSigner.KeyPurpose.Server)) {
      Analytics.Instance.SendEvent("Signature Validation Fail", "Resource", "Index");
      Debug.LogError("signature not valid for index file");
      outBackendIndexFile = null;
      return false;
    }
    // Splitting the verified text rather than the whole input leaves the signature line out, so
    // lines[0] is the version info.
    string[] lines = restOfText.Split('\n');

    BackendIndexFile indexFile = new BackendIndexFile();
    string versionInfoLine = lines[0];
    JSONNode parsedVersionInfo = JSON.Parse(versionInfoLine, "AppropriateVersionInfo");
    indexFile.AppropriateVersionInfo = new AppropriateVersionInfo(parsedVersionInfo as JSONClass);

    for (int i = 1, count = lines.Length; i < count; i++) {
      string line = lines[i];
      Element parsedElement;
      if (Element.TryParse(line, out parsedElement)) {
        indexFile._Elements.Add(parsedElement);
      }
    }

    outBackendIndexFile = indexFile;
    return true;
  }

  public class Element {
    public string ResourceName { get; private set; }
    public int LastModifiedTime { get; private set; }
    public string URL { get; private set; }

    /// <summary>
    /// Requires exactly three tab-separated fields and an integer time. "a\t12\tb" parses, while
    /// "a\tx\tb" or a two-field line returns false with outElement null. Trimming each field also
    /// drops a trailing carriage return from CRLF text.
    /// </summary>
    public static bool TryParse (string inLine, out Element outElement) {
      outElement = new Element();
      string[] fields = inLine.Split('\t');
      if (fields.Length == 3) {
        outElement.ResourceName = fields[0].Trim();
        outElement.URL = fields[2].Trim();
        int lastModifiedTime;
        if (int.TryParse(fields[1].Trim(), out lastModifiedTime)) {
          outElement.LastModifiedTime = lastModifiedTime;
          return true;
        }
      }
      outElement = null;
      return false;
    }
  }
}
