using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A tiny HTTP stand-in on 127.0.0.1 for tests: answers each path it was given with its bytes (404 otherwise)
/// and records every request. Dispose stops it.
/// </summary>
public sealed class LocalServer : IDisposable
{
	readonly HttpListener _Listener = new HttpListener();
	readonly Dictionary<string, byte[]> _Files;
	readonly List<string> _Requests = new List<string>();

	/// <summary>"http://127.0.0.1:PORT", e.g. for UNITY_HOST_MAP.</summary>
	public string Url { get; private set; }

	public LocalServer(Dictionary<string, byte[]> inFiles)
	{
		_Files = inFiles;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port;
		_Listener.Prefixes.Add(Url + "/");
		_Listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>Each request so far as "METHOD /path body".</summary>
	public List<string> Requests { get { lock (_Requests) return new List<string>(_Requests); } }

	void Serve()
	{
		while (_Listener.IsListening)
		{
			HttpListenerContext context;
			try { context = _Listener.GetContext(); } catch (Exception) { return; }
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			string path = context.Request.Url.AbsolutePath;
			lock (_Requests) _Requests.Add(context.Request.HttpMethod + " " + path + (body.Length > 0 ? " " + body : ""));
			byte[] data;
			lock (_Files) _Files.TryGetValue(path, out data);
			context.Response.StatusCode = data != null ? 200 : 404;
			if (data != null) context.Response.OutputStream.Write(data, 0, data.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		_Listener.Close();
	}
}
