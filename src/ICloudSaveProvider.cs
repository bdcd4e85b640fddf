/*
 * Cloud save contract: save, resolve by version, and load through a callback.
 */
using System;


internal interface ICloudSaveProvider
{
	void SaveData(string inData);
	
	void ResolveData(string inVersion, string inData);
	
	void InitForLoading(Action<string, string> inOnLoaded);
}
