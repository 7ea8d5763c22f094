using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world with its own data folder.</summary>
public abstract class World : IDisposable
{
	protected readonly string dataFolder = Path.Combine (Path.GetTempPath (), "hopiko-test-" + Guid.NewGuid ().ToString ("N"));

	protected World () {
		Environment.SetEnvironmentVariable ("HOPIKO_DATA", dataFolder);
		Engine.Reset ();
	}

	public void Dispose () {
		Engine.Reset ();
		if (Directory.Exists (dataFolder)) { Directory.Delete (dataFolder, true); }
	}
}
