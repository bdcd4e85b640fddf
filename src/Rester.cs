/*
 * Runs HTTP requests with Unity's WWW as coroutines on a persistent component that StaticCreate
 * sets up. Each request is skipped when the device reports no network. A failed request is retried
 * once after 5 seconds. The outcome goes to the caller's callback as an error string and, where
 * one applies, a result.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;


public class Rester : MonoBehaviour
{
	private string _SessionInfo = string.Empty;

	public static Rester StaticCreate()
	{
		GameObject restGO = new GameObject("Rester Game Object");
		GameObject.DontDestroyOnLoad(restGO);
		Rester rest = restGO.AddComponent<Rester>();
		return rest;
	}
	
	public void Post(string inURL, WWWForm inForm, System.Action<string, string> inCallback)
	{
		byte[] form = null;
		Dictionary<string, string> headers = null;
		if (inForm != null)
		{
			form = inForm.data;
			// A form with no data is sent as null data with an empty header set, and its own
			// headers are dropped.
			if (form.Length > 0)
			{
				headers = new Dictionary<string, string>();
				foreach(KeyValuePair<string, string> kvp in inForm.headers)
				{
					headers[kvp.Key] = kvp.Value;
				}
			}
			else
			{
                form = null;
				headers = new Dictionary<string, string>();
			}
		}	

		Post(inURL, form, headers, inCallback);
	}

	public void Post(string inURL, JSONNode inJSON, System.Action<string, string> inCallback)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		Post(inURL, System.Text.Encoding.UTF8.GetBytes(inJSON.ToString()), headers, inCallback);
	}

	public void Post(string inURL, byte[] inData, Dictionary<string, string> inHeaders, System.Action<string, string> inCallback)
	{
		StartCoroutine(DoPostRequest(inURL, inCallback, inData, inHeaders));
	}
	
	public void Post(string inURL, System.Action<string, string> inCallback)
	{
		StartCoroutine(DoPostRequest(inURL, inCallback, null, null));
	}
	
	private IEnumerator DoPostRequest(string inURL, System.Action<string, string> inCallback, byte[] inData, Dictionary<string, string> inHeaders)
	{
		string err = string.Empty;
		string text = string.Empty;		
		
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{		
			WWW www = inHeaders != null ? new WWW(inURL, inData, inHeaders) : new WWW(inURL, inData);
			yield return www;
			// Only one retry is made, and the result of the second attempt is final.
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Request " + inURL + " returned error " + www.error + " so retrying once...");
				yield return new WaitForSeconds(5.0f);
				www = inHeaders != null ? new WWW(inURL, inData, inHeaders) : new WWW(inURL, inData);
				yield return www;
			}
			
			err = www.error;
			text = string.IsNullOrEmpty(err) ? www.text : null;
		}
		else
		{
			err = "No link to network!";
			text = string.Empty;
		}
		
		if (inCallback != null)
		{
			inCallback.Invoke(err, text);	
		}
	}
	
	public void FetchImage(string inURL, string inOutFile, System.Action<string> inCallback)
	{
		StartCoroutine(FetchImageHelper(inURL, inOutFile, inCallback));
	}
	
	public IEnumerator FetchImageHelper(string inURL, string inOutFile, System.Action<string> inCallback)
	{
		string err = null;
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			WWW www = new WWW(inURL);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Request " + inURL + " returned error " + www.error + " so retrying once...");
				yield return new WaitForSeconds(5.0f);
				www = new WWW(inURL);
				yield return www;
			}
			
			if (string.IsNullOrEmpty(www.error))
			{					
				// Process it				
				byte[] data = www.bytes;	
				// An empty body counts as a failure. The file is written only when bytes arrived,
				// and a null error signals success.
				if (data != null && data.Length > 0)
				{					
					Debug.Log ("Saving file at " + inOutFile);
					Utils.WriteAllBytes(inOutFile, data);
					err = null;
				}
				else
				{
					err = "No Data Returned!";
				}							
			}
			else
			{
				err = www.error;
			}
		}
		else
		{
			err = "No link to network!";
		}
		
		if (inCallback != null)
		{
			inCallback.Invoke(err);	
		}
	}
	
	public void Get(string inURL, System.Action<string, string> inCallback)
	{
		StartCoroutine(GetHelper(inURL, inCallback));
	}
	
	public IEnumerator GetHelper(string inURL, System.Action<string, string> inCallback)
	{
		string err = null;
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			WWW www = new WWW(inURL);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Request " + inURL + " returned error " + www.error + " so retrying once...");
				yield return new WaitForSeconds(5.0f);
				www = new WWW(inURL);
				yield return www;
			}

			if (string.IsNullOrEmpty(www.error))
			{					
				// Process it				
				string data = www.text;	
				
				if (data != null && data.Length > 0)
				{
					if (inCallback != null)
					{
						inCallback.Invoke(null, www.text);
					}
					
					// yield break leaves the coroutine, so the error callback below does not also
					// fire for a successful request.
					yield break;						
				}
				else
				{
					err = "No Data Returned!";
				}							
			}
			else
			{
				err = www.error;
			}
		}
		else
		{
			err = "No link to network!";
		}
		
		if (inCallback != null)
		{
			inCallback.Invoke(err, string.Empty);	
		}
	}
		
	public string SessionInfo
	{
		get { return _SessionInfo; }
	}
}
