/*
 * Cloud save provider that does nothing: saves and resolves are dropped, and the load callback is
 * never called.
 */
using UnityEngine;
using System;

internal class DummyCloudSaveProvider : ICloudSaveProvider
{
    public DummyCloudSaveProvider() {}
	
	public void SaveData(string inData)
	{
	}

    public void ResolveData(string inVersion, string inData)
    {
    }
    public void InitForLoading(Action<string, string> inOnLoaded) {}

}
