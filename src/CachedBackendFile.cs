/*
 * Holds one resource's text with its signature and last-modified time, and converts it to and from
 * a three-line local file format: signature, time, then data. TryParse reads that format and
 * checks the signature again before returning an object. GetAsLocalFileString writes the same
 * layout, but only when a signature is present.
 */
using System.Text;
using UnityEngine;

public class CachedBackendFile
{
	/// <summary>
	/// Used only by TryParse, which fills the private setters itself.
	/// </summary>
	private CachedBackendFile() { }
	
	public CachedBackendFile(string inVerifiedSignature, int inLastModifiedTime, string inServerFileData)
	{
		VerifiedSignature = inVerifiedSignature;
		LastModifiedTime = inLastModifiedTime;
		Data = inServerFileData;
	}
	
	public string VerifiedSignature { get; private set; }
	public int LastModifiedTime { get; private set; }
	public string Data { get; private set; }
	
	/// <summary>
	/// Returns false with a null result when either line break is missing, the time is not an
	/// integer, or the signature fails. For example, "sig\n42\nbody" gives signature "sig", time 42
	/// and data "body".
	/// </summary>
	public static bool TryParse(string inLocalFileData, out CachedBackendFile outCachedBackendFile, string inResourceName)
	{
		outCachedBackendFile = null;
		
		CachedBackendFile cachedBackendFile = new CachedBackendFile();
		
		int firstEndLineIndex = inLocalFileData.IndexOf('\n');
		if (firstEndLineIndex == -1)
		{
			return false;
		}
		
		int secondEndLineIndex = inLocalFileData.IndexOf('\n', firstEndLineIndex+1);
		if (secondEndLineIndex == -1)
		{
			return false;
		}

		cachedBackendFile.VerifiedSignature = inLocalFileData.Substring(0, firstEndLineIndex).Trim();
		
		string lastModifiedTimeString = inLocalFileData.Substring(firstEndLineIndex+1, secondEndLineIndex - (firstEndLineIndex + 1)).Trim();
		int lastModifiedTime;
		if (!int.TryParse(lastModifiedTimeString, out lastModifiedTime))
		{
			return false;
		}
		
		cachedBackendFile.LastModifiedTime = lastModifiedTime;	
		cachedBackendFile.Data = inLocalFileData.Substring(secondEndLineIndex+1).Trim();

		// The check is repeated on load, so a cache file whose data no longer matches its
		// signature is rejected.
		if (!DataSigner.Instance.IsSignatureValid(cachedBackendFile.Data, cachedBackendFile.VerifiedSignature, DataSigner.KeyPurpose.Server))
		{
			Analytics.Instance.SendEvent("Signature Validation Fail", new object[]{"Resource", inResourceName});
			Debug.LogError("signature not valid for cached data " + cachedBackendFile.Data);
			return false;
		}
		
		outCachedBackendFile = cachedBackendFile;
		
		return true;
	}
	
	/// <summary>
	/// AppendLine may add "\r\n"; TryParse trims each part, so the round trip still works. Returns
	/// null for data with no signature, such as bundled fallbacks.
	/// </summary>
	public string GetAsLocalFileString()
	{
		if (!string.IsNullOrEmpty(VerifiedSignature))
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(VerifiedSignature);
			stringBuilder.AppendLine(LastModifiedTime.ToString());
			
			Debug.Log("Locally encrypt cached data here...");
			
			stringBuilder.AppendLine(Data);
			
			return stringBuilder.ToString();
		}
		else
		{
			Debug.LogError("Trying to save a file that doesn't have a validated signature!");
			return null;
		}
	}
}	
