using System;
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Runs every TestCase of this assembly and ends with the line "N passed, N failed".</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			// the host's part: the game's data folder, and a per-user folder of the test run's own
			Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "MynosTests");
			// the start scene's camera
			new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			var suite = new TestSuite();
			// Only concrete types with a parameterless constructor, which Activator.CreateInstance
			// needs. Arguments pick classes by a part of their name. The run order is fixed by
			// full name.
			var testCases = typeof(Program).Assembly.GetTypes()
				.Where(t => typeof(TestCase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				.Where(t => args.Length == 0 || args.Any(a => t.Name.Contains(a)))
				.OrderBy(t => t.FullName);
			foreach (Type type in testCases)
			{
				suite.Run((TestCase)Activator.CreateInstance(type));
			}

			foreach (string failure in suite.Failures)
			{
				Console.WriteLine("FAILED " + failure);
			}
			Console.WriteLine("{0} passed, {1} failed", suite.Passed, suite.Failed);
			// ends the threads the games left running (SteamAPI's), as the end of a Unity player does
			Environment.Exit(suite.Failed == 0 ? 0 : 1);
			// Never reached after Environment.Exit, but Main must still return an int.
			return 1;
		}
	}
}
