using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The tests run one at a time: the in-process ones share the engine stand-in, and a start's server
// answers come in real time while its frames run ahead, so a loaded machine could keep an answer
// from the frames that wait for it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Tests that call the game's classes in this process: each on a fresh data folder, with the
	/// engine reset and the culture pinned.
	/// </summary>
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
