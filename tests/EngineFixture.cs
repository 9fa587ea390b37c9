using System;
using System.IO;
using UnityEngine;

namespace Tests
{
	/// <summary>A fresh engine on a temporary persistentDataPath for each test class.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath;

		protected EngineTest()
		{
			DataPath = Path.Combine(Path.GetTempPath(), "md-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			Frames.PersistentDataPath = DataPath;
			Frames.Reset();
		}

		public virtual void Dispose()
		{
			Frames.Reset();
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
