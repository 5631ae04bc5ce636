using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Zallelia.Mynos.Example
{
	/// <summary>
	/// Unity's part, and no more: points Application.dataPath at the game's data folder, loads the start scene (an
	/// object "GamePrefab" with the MynosGame component) and runs the frame loop until Application.Quit() or the
	/// frame limit. Player input comes from the data folder's Input.txt, one timed line each:
	///   seconds mouse x y | seconds down|up button | seconds wheel delta | seconds keydown|keyup KeyCode
	/// Usage: dotnet run --project example -- [data folder] [frames]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dataFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Data");
			int frames = args.Length > 1 ? int.Parse(args[1]) : 300;

			Application.dataPath = Path.GetFullPath(dataFolder).TrimEnd('/');
			Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mynos");
			Queue<string[]> input = ReadInput(Path.Combine(Application.dataPath, "Input.txt"));

			// the start scene: its camera, and the game with the values its inspector gives
			new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			MynosGame game = new GameObject("GamePrefab").AddComponent<MynosGame>();
			game.SelectedLanguage = "english";
			game.VoiceLanguage = "english";

			while (!EngineHost.QuitRequested && EngineHost.FrameCount < frames)
			{
				float now = EngineHost.FrameCount * EngineHost.FrameStep;
				while (input.Count > 0 && float.Parse(input.Peek()[0], CultureInfo.InvariantCulture) <= now)
				{
					Feed(input.Dequeue());
				}
				EngineHost.RunFrame();
			}

			if (!EngineHost.QuitRequested)
			{
				// the player closes the window: Unity quits the application
				Application.Quit();
				EngineHost.RunFrame();
			}
			// the player ends with the application, whatever threads are left (SteamAPI's)
			Environment.Exit(EngineHost.Exceptions.Count == 0 ? 0 : 1);
			return 1;
		}

		private static Queue<string[]> ReadInput(string path)
		{
			var lines = new Queue<string[]>();
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length > 1 && !words[0].StartsWith("#"))
					{
						lines.Enqueue(words);
					}
				}
			}
			return lines;
		}

		private static void Feed(string[] words)
		{
			switch (words[1])
			{
				case "mouse":
					Input.SetMousePosition(new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0));
					break;
				case "down":
				case "up":
					Input.SetMouseButton(int.Parse(words[2]), words[1] == "down");
					break;
				case "wheel":
					Input.SetAxis("Mouse ScrollWheel", float.Parse(words[2], CultureInfo.InvariantCulture));
					break;
				case "keydown":
				case "keyup":
					Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[2]), words[1] == "keydown");
					break;
				default:
					throw new FormatException("Unknown input line: " + string.Join(" ", words));
			}
		}
	}
}
