using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Tests that call the game's classes in this process share the engine stand-in, so they run
	/// one at a time, each on a fresh data folder, with the culture pinned.
	/// </summary>
	[CollectionDefinition("InProcess", DisableParallelization = true)]
	public class InProcessCollection
	{
	}

	[Collection("InProcess")]
	public abstract class InProcessTest
	{
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

		protected InProcessTest()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Engine.Reset(DataFolder);
		}
	}
}
