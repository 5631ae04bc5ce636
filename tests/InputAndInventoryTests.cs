using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Mouse, keys, cursor, hotspots, local items, snoop keys and the inventory, on scene objects built as a scene holds them.</summary>
	public class InputAndInventoryTests : GameRunTestCase
	{
		/// <summary>An entity 10 in front of the camera at x, with a box collider, its text (language id 2, "Door") and the given component.</summary>
		private static T Clickable<T>(int id, float x) where T : MynosComponent
		{
			var entity = new GameObject(typeof(T).Name + id);
			entity.transform.position = new Vector3(x, 0, 10);
			entity.AddComponent<EntityComponent>().Id = id;
			entity.AddComponent<BoxCollider>();
			entity.AddComponent<TextComponent>().Id = 2;
			return entity.AddComponent<T>();
		}

		private static Vector3 OnScreen(float x)
		{
			return Camera.main.WorldToScreenPoint(new Vector3(x, 0, 10));
		}

		private void Click(int button, Vector3 at)
		{
			Input.SetMousePosition(at);
			RunFrames(1);
			Input.SetMouseButton(button, true);
			RunFrames(1);
			Input.SetMouseButton(button, false);
			RunFrames(20);
		}

		private void Send(MynosActionType type, object data = null)
		{
			Game.EventManager.QueueEvent(type, data);
			RunFrames(2);
		}

		private static string DrawnTextures()
		{
			return string.Join(",", EngineHost.Drawn.Where(d => d.Texture != null).Select(d => d.Texture.name));
		}

		/// <summary>Blank textures in the data folder's global asset bundle and under Resources/Items.</summary>
		private static void AddArt(params string[] names)
		{
			foreach (string name in names)
			{
				File.AppendAllText(Path.Combine(Application.dataPath, "GameData/Textures/Alcatraz/Global.Unity3d"), name + ".png\n");
				File.WriteAllText(Path.Combine(Application.dataPath, "GameData/Textures/Alcatraz", name + ".png"), string.Empty);
				Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/Items"));
				File.WriteAllText(Path.Combine(Application.dataPath, "Resources/Items", name + ".png"), string.Empty);
			}
		}

		private void StartInScene(int frames)
		{
			File.AppendAllText(Path.Combine(Application.dataPath, "GameData/Language/english.csv"), "2;2;;;Door;;;;\n");
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.ChangeScene, "Hall"));
			StartGame(frames);
		}

		[UnitTest]
		public void TestMouseHoverClicksAndWheel()
		{
			Clickable<HotspotComponent>(100, 0);
			StartInScene(3);

			Input.SetMousePosition(OnScreen(0));
			RunFrames(2);
			AssertLogged("Action ShowCursorText: Data=Door");
			AssertLogged("Event HotspotHovered: Data=100");
			Click(0, OnScreen(0));
			AssertLogged("Event HotspotClicked: Data=100");

			Click(0, new Vector3(100, 50, 0));
			AssertLogged("Action RemoveCursorText");
			AssertLogged("Event LeftMouseClick: Data=Screen pos: (100, 50)");
			Assert.Equal(50, Game.VariableSystem.GetIntValue(ReservedVariable.MouseClickY.ToString()));
			Click(1, new Vector3(200, 60, 0));
			AssertLogged("Event RightMouseClick: Data=Screen pos: (200, 60)");
			Click(2, new Vector3(300, 70, 0));
			AssertLogged("Event MiddleMouseClick");
			Input.SetMouseButton(0, true);
			RunFrames(2);
			Input.SetMouseButton(0, false);
			Input.SetMouseButton(0, true);
			RunFrames(2);
			Input.SetMouseButton(0, false);
			AssertLogged("Event DoubleLeftMouseClick: Data=Screen pos: (300, 70)");
			Input.SetAxis("Mouse ScrollWheel", 0.2f);
			RunFrames(1);
			Input.SetAxis("Mouse ScrollWheel", -0.1f);
			RunFrames(2);
			AssertLogged("Event MouseWheelUp: Data=2");
			AssertLogged("Event MouseWheelDown: Data=1");
		}

		[UnitTest]
		public void TestReversedButtonsAndUserInteraction()
		{
			Clickable<HotspotComponent>(100, 0);
			StartInScene(3);
			Game.UseTwoClickCursor = true;

			Click(1, OnScreen(0));
			AssertLogged("Event HotspotClickedSecondary: Data=100");
			Send(MynosActionType.ReverseMouseButtons, true);
			int before = Log().Length;
			Click(1, OnScreen(0));
			Assert.True(Log().Substring(before).Contains("Event HotspotClicked: Data=100"), "the right button clicks");
			Send(MynosActionType.DisableUserInteraction);
			before = Log().Length;
			Click(1, OnScreen(0));
			Assert.True(Log().Substring(before).Contains("Event LeftMouseClick"), "no hotspot while the user can't interact");
			Assert.False(Log().Substring(before).Contains("HotspotClicked"));
			Send(MynosActionType.EnableUserInteraction);
			Click(0, OnScreen(0));
			Assert.True(Log().Substring(before).Contains("Event HotspotClickedSecondary: Data=100"));
		}

		[UnitTest]
		public void TestKeys()
		{
			StartInScene(3);

			Input.SetKey(KeyCode.Escape, true);
			Input.SetKey(KeyCode.Space, true);
			RunFrames(2);
			AssertLogged("Event KeyDown: Data=Escape");
			Assert.Equal("Escape", Game.VariableSystem.GetStringValue(ReservedVariable.PressedKey.ToString()));
			Assert.False(Log().Contains("KeyPressed"), "KeyPressed only when enabled");
			Send(MynosActionType.EnableKeyPressedEvent, true);
			AssertLogged("Event KeyPressed: Data=Escape");
			Input.SetKey(KeyCode.Escape, false);
			RunFrames(2);
			AssertLogged("Event KeyUp: Data=Escape");
			Assert.Equal("Escape", Game.VariableSystem.GetStringValue(ReservedVariable.ReleasedKey.ToString()));
			Assert.False(Log().Contains("Data=Space"), "Space is not bound in Configs/Input.myn");
		}
	}
}
