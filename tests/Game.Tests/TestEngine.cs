using System;
using System.IO;
using UnityStandIn;
using Xunit;

// The engine stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets the engine stand-in up for a test: a clean scene, the shipped Resources, and a persistent
/// data folder of the test's own.
/// </summary>
public static class TestEngine
{
	public static string Start()
	{
		Engine.Reset();
		Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		string sFolder = Path.Combine(Path.GetTempPath(), "solmevio-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sFolder);
		Engine.PersistentDataPath = sFolder;
		return sFolder;
	}
}
