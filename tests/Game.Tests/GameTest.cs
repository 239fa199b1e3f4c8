using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine world, fresh game statics and an empty save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

	// The game's statics as their initializers leave them, restored before each test (collections as fresh copies).
	static GameTest()
	{
		foreach (Type type in typeof(NetworkManagerBehavior).Assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition) continue;
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
		}
	}

	protected GameTest()
	{
		EngineLoop.Reset();
		foreach (KeyValuePair<FieldInfo, object> pair in initialStatics)
		{
			object value = pair.Value;
			if (value is ICollection && !(value is Array)) value = Activator.CreateInstance(value.GetType(), value);
			pair.Key.SetValue(null, value);
		}
		Directory.CreateDirectory(saveFolder);
		Application.persistentDataPath = saveFolder;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		try { Directory.Delete(saveFolder, true); } catch (IOException) { }
	}

	/// <summary>Runs frames covering the given seconds of game time.</summary>
	protected static void Run(float seconds, float deltaTime = 0.02f)
	{
		EngineLoop.RunFrames(Mathf.Max(1, Mathf.CeilToInt(seconds / deltaTime)), deltaTime);
	}

	/// <summary>Real I/O (web requests, the address sources) ends in its own time: frames run until the condition holds, within the limit.</summary>
	protected static void RunUntil(Func<bool> done, double limitSeconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < limitSeconds) { Run(0.02f); Thread.Sleep(5); }
		Assert.True(done(), "timed out");
	}

	/// <summary>A web address on 127.0.0.1 that answers its first request with the text, or with null a closed port that refuses.</summary>
	protected static string WebSource(string answer)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		if (answer == null) return url;
		HttpListener web = new HttpListener();
		web.Prefixes.Add(url);
		web.Start();
		web.GetContextAsync().ContinueWith(t => {
			byte[] body = Encoding.UTF8.GetBytes(answer);
			t.Result.Response.OutputStream.Write(body, 0, body.Length);
			t.Result.Response.Close();
		});
		return url;
	}

	/// <summary>Loads a scene as the start does: the scene builders make its objects.</summary>
	protected static void LoadScene(string name)
	{
		SceneManager.sceneLoaded -= Scenes.Build;
		SceneManager.sceneLoaded += Scenes.Build;
		SceneManager.LoadScene(name);
	}
}
