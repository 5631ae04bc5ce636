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

		private static WalkToPointComponent WalkToPoint(int id)
		{
			var point = new GameObject("WalkToPoint" + id);
			point.AddComponent<EntityComponent>().Id = id;
			point.AddComponent<MeshRenderer>();
			return point.AddComponent<WalkToPointComponent>();
		}

		private int Count(string text)
		{
			return Log().Split(text).Length - 1;
		}

		[UnitTest]
		public void TestHotspotsThroughTheSceneCamera()
		{
			// the scene's camera, which GameSystemUpdater hands to InputSystem and SnoopKeySystem, looks at the hotspot
			var sceneCamera = new GameObject("SceneCamera");
			sceneCamera.transform.position = new Vector3(100, 0, 0);
			sceneCamera.AddComponent<Camera>();
			sceneCamera.AddComponent<GameSystemUpdater>();
			var hotspot = Clickable<HotspotComponent>(100, 100);
			var point = WalkToPoint(21);
			AddTrigger("Hotspots.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetWalkToPoint, new IntIntData(100, 21)),
				Action(MynosActionType.SetHotspotReachable, new IntBoolData(100, false)));
			StartInScene(3);
			Input.SetMousePosition(new Vector3(960, 540, 0));
			RunFrames(2);

			Assert.Equal(point, hotspot.WalkToPoint);
			Assert.Equal(sceneCamera.GetComponent<Camera>(), Game.GetComponent<SnoopKeySystem>().SnoopKeyDrawCamera);
			Assert.Equal(0, Count("Event HotspotHovered: Data=100"));
			Send(MynosActionType.SetHotspotReachable, new IntBoolData(100, true));
			Assert.Equal(1, Count("Event HotspotHovered: Data=100"));
			Send(MynosActionType.SetHotspotActive, false);
			Assert.Equal(1, Count("Event HotspotHovered: Data=100"));
			Send(MynosActionType.SetHotspotActive, true);
			Assert.Equal(2, Count("Event HotspotHovered: Data=100"));
		}

		[UnitTest]
		public void TestLocalItemsUsedOnHotspots()
		{
			Clickable<HotspotComponent>(100, 0);
			var item = Clickable<LocalItemComponent>(200, 4);
			var point = WalkToPoint(22);
			AddTrigger("Items.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetLocalItemWalkToPoint, new IntIntData(200, 22)),
				Action(MynosActionType.SetString, new SetStringActionData(ReservedVariable.ItemActive.ToString(), "key")));
			StartInScene(3);

			Click(0, OnScreen(4));
			Assert.Equal(point, item.WalkToPoint);
			AssertLogged("Event LocalItemHovered: Data=200");
			AssertLogged("Event LocalItemClicked: Data=200");
			Assert.Equal("None", Game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()));
			Click(0, OnScreen(0));
			AssertLogged("Event HotspotClickedWithLocalItem: Data=200");

			Send(MynosActionType.PickUpLocalItem, new IntIntData(200, 100));
			Send(MynosActionType.SetLocalItemHotSpotInteraction, 200);
			AssertLogged("Event LocalItemPickedUp");
			Assert.Equal(200, Game.VariableSystem.GetIntValue(ReservedVariable.LocalItemPicked.ToString()));
			Assert.Equal(100, Game.VariableSystem.GetIntValue(ReservedVariable.LocalItemMatchingHotspot.ToString()));
			Assert.Equal(-1, Game.VariableSystem.GetIntValue(ReservedVariable.LocalItemClicked.ToString()));
			Assert.Equal(200, Game.VariableSystem.GetIntValue(ReservedVariable.LocalItemToBeUsed.ToString()));
			Send(MynosActionType.SetLocalItemReachable, new IntBoolData(200, false));
			Input.SetMousePosition(OnScreen(4));
			RunFrames(2);
			Assert.Equal(1, Count("Event LocalItemHovered: Data=200"));
		}

		/// <summary>The textures drawn where the cursor is: at its corner, under the mouse.</summary>
		private static string Cursor()
		{
			return string.Join(",", EngineHost.Drawn.Where(d => d.Texture != null && d.Rect.x == Input.mousePosition.x
				&& d.Rect.y == Screen.height - Input.mousePosition.y).Select(d => d.Texture.name));
		}

		private string CursorAt(Vector3 position)
		{
			Input.SetMousePosition(position);
			RunFrames(2);
			return Cursor();
		}

		[UnitTest]
		public void TestCursorPerState()
		{
			Vector3 away = new Vector3(100, 100, 0);
			var hotspot = Clickable<HotspotComponent>(100, 0);
			hotspot.Action = HotspotActionType.Use;
			Clickable<LocalItemComponent>(200, 4).Action = LocalItemActionType.View;
			StartInScene(3);
			Game.CursorTexture = new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "Arrow" };

			Assert.Equal("Arrow", CursorAt(away));
			Assert.Equal("Use", CursorAt(OnScreen(0)));
			Assert.Equal("View", CursorAt(OnScreen(4)));
			Send(MynosActionType.SetString, new SetStringActionData(ReservedVariable.ItemActive.ToString(), "key"));
			Assert.Equal("DefaultItem_Hover", CursorAt(OnScreen(0)));
			Assert.Equal("DefaultItem", CursorAt(away));
			Send(MynosActionType.ResetActiveItem);
			Send(MynosActionType.ForceCursorTexture, new SetStringActionData("View", string.Empty));
			Assert.Equal("View", Cursor());
			Send(MynosActionType.ReleaseCursorTexture);
			Assert.Equal("Arrow", Cursor());
			Send(MynosActionType.ToggleMouseCursor);
			Assert.Equal(string.Empty, Cursor());
			Send(MynosActionType.ToggleMouseCursor);

			var sprite = new GameObject("Sprite").AddComponent<AnimatedSpriteComponent>();
			sprite.SpriteTexture.Add(new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "SpriteFrame" });
			sprite.PathOfFirstFile = "SpriteFrame_1";
			hotspot.OptionalHoverTexture = sprite.gameObject;
			Assert.Equal("SpriteFrame", CursorAt(OnScreen(0)));
			Game.UseTwoClickCursor = true;
			Game.SecondaryCursorTexture = new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "Ring" };
			Assert.Equal("Ring,Arrow", CursorAt(away));
			hotspot.OptionalHoverTexture = null;
			Assert.Equal("Select,Use", CursorAt(OnScreen(0)));
		}

		private static int DrawnCount(string textureName)
		{
			return EngineHost.Drawn.Count(d => d.Texture != null && d.Texture.name == textureName);
		}

		[UnitTest]
		public void TestSnoopKeysOverReachableHotspots()
		{
			var image = new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "SnoopKey" };
			Clickable<HotspotComponent>(100, 0).gameObject.AddComponent<SnoopKeyComponent>().SnoopKeyImage = image;
			var unreachable = Clickable<HotspotComponent>(101, 4);
			unreachable.ReachAbleHotspot = false;
			unreachable.gameObject.AddComponent<SnoopKeyComponent>().SnoopKeyImage = image;
			StartInScene(3);

			Send(MynosActionType.ShowSnoopKeys);
			Assert.True(DrawnCount("SnoopKey") == 0, "the settings leave snoop keys off");
			Send(MynosActionType.ActivateSnoopKeys, true);
			Assert.Equal(1, DrawnCount("SnoopKey"));
			Vector3 hotspot = OnScreen(0);
			Assert.True(EngineHost.Drawn.First(d => d.Texture == image).Rect.Contains(new Vector3(hotspot.x, Screen.height - hotspot.y, 0)), "over the hotspot");
			Send(MynosActionType.SetHotspotActive, false);
			Assert.Equal(0, DrawnCount("SnoopKey"));
			Send(MynosActionType.SetHotspotActive, true);
			Send(MynosActionType.HideSnoopKeys);
			Assert.Equal(0, DrawnCount("SnoopKey"));
		}
	}
}
