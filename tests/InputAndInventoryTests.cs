/*
 * Drives the input, cursor, hotspot, local item, snoop key and inventory systems through simulated
 * mouse and key input on scene objects built by hand. Most tests put their entities in the scene
 * first, then start the game with a trigger that loads the Hall scene, and then click, hover or
 * queue actions before checking the log, the game's reserved variables and the textures drawn that
 * frame. The inventory tests build the whole inventory hierarchy and create its starter only after
 * the game exists. Screen positions come from the main camera, so entity x values map onto mouse
 * points.
 */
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
		/// <summary>An entity 10 in front of the camera at x, with a box collider, its text (language id 4, "Door") and the given component.</summary>
		private static T Clickable<T>(int id, float x) where T : MynosComponent
		{
			// The name joins the component's type and the id, which keeps objects built for the
			// same test apart.
			var entity = new GameObject(typeof(T).Name + id);
			entity.transform.position = new Vector3(x, 0, 10);
			entity.AddComponent<EntityComponent>().Id = id;
			entity.AddComponent<BoxCollider>();
			// Text id 4 is the Door line that StartInScene appends to the english language file;
			// it gives the cursor text that is checked on hover.
			entity.AddComponent<TextComponent>().Id = 4;
			return entity.AddComponent<T>();
		}

		private static Vector3 OnScreen(float x)
		{
			// Uses the same depth of 10 that Clickable places entities at, so the point returned
			// is the centre of the entity's collider on screen.
			return Camera.main.WorldToScreenPoint(new Vector3(x, 0, 10));
		}

		private void Click(int button, Vector3 at)
		{
			// Every click is followed by 20 frames, so that click and double-click handling has
			// settled before the log is read.
			ClickAt(at, button, 20);
		}

		private void Send(MynosActionType type, object data = null)
		{
			// Queues the action directly into the event manager, then runs two frames so that it
			// is processed and the following frame is drawn.
			Game.EventManager.QueueEvent(type, data);
			RunFrames(2);
		}

		/// <summary>Blank textures in the data folder's global asset bundle and under Resources/Items.</summary>
		private static void AddArt(params string[] names)
		{
			foreach (string name in names)
			{
				// Each name is added as a line of the global asset bundle's list, and an empty
				// texture file is written next to it and under Resources/Items, so the item art
				// can be found by both lookups.
				File.AppendAllText(Path.Combine(Application.dataPath, "GameData/Textures/Alcatraz/Global.Unity3d"), name + ".png\n");
				File.WriteAllText(Path.Combine(Application.dataPath, "GameData/Textures/Alcatraz", name + ".png"), string.Empty);
				Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/Items"));
				File.WriteAllText(Path.Combine(Application.dataPath, "Resources/Items", name + ".png"), string.Empty);
			}
		}

		/// <summary>The scene's texts in the language file; the game starts and loads the scene Hall, as a game's first trigger does.</summary>
		private void StartInScene(int frames)
		{
			// Appends two lines: id 4 for the door text, and id 3 for the key, which the
			// inventory's hover texts use.
			File.AppendAllText(Path.Combine(Application.dataPath, "GameData/Language/english.csv"), "4;4;;;Door;;;;\n3;3;;;Key;;;;\n");
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.ChangeScene, "Hall"));
			// Entities must exist before this call, because the game registers scene entities when
			// it starts.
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

			// (100, 50) lies away from the hotspot, so the cursor text is removed and a plain
			// screen click is logged. The y read back from MouseClickY is the raw mouse y of 50.
			Click(0, new Vector3(100, 50, 0));
			AssertLogged("Action RemoveCursorText");
			AssertLogged("Event LeftMouseClick: Data=Screen pos: (100, 50)");
			Assert.Equal(50, Game.VariableSystem.GetIntValue(ReservedVariable.MouseClickY.ToString()));
			Click(1, new Vector3(200, 60, 0));
			AssertLogged("Event RightMouseClick: Data=Screen pos: (200, 60)");
			Click(2, new Vector3(300, 70, 0));
			AssertLogged("Event MiddleMouseClick");
			// Two presses close together, each held two frames, make a double click at the mouse
			// position left by the last Click, (300, 70).
			Input.SetMouseButton(0, true);
			RunFrames(2);
			Input.SetMouseButton(0, false);
			Input.SetMouseButton(0, true);
			RunFrames(2);
			Input.SetMouseButton(0, false);
			AssertLogged("Event DoubleLeftMouseClick: Data=Screen pos: (300, 70)");
			// One frame with a positive axis and then two with a negative one; the log records 2
			// for 0.2 and 1 for -0.1.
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
			// Two-click cursor mode makes the right button the secondary click on hotspots.
			Game.UseTwoClickCursor = true;

			Click(1, OnScreen(0));
			AssertLogged("Event HotspotClickedSecondary: Data=100");
			// Once the buttons are reversed, the right button gives the primary hotspot click.
			Send(MynosActionType.ReverseMouseButtons, true);
			int before = Log().Length;
			Click(1, OnScreen(0));
			Assert.True(Log().Substring(before).Contains("Event HotspotClicked: Data=100"), "the right button clicks");
			Send(MynosActionType.DisableUserInteraction);
			before = Log().Length;
			Click(1, OnScreen(0));
			// The right button now acts as the left one, so with interaction disabled only a plain
			// LeftMouseClick is logged.
			Assert.True(Log().Substring(before).Contains("Event LeftMouseClick"), "no hotspot while the user can't interact");
			Assert.False(Log().Substring(before).Contains("HotspotClicked"));
			Send(MynosActionType.EnableUserInteraction);
			Click(0, OnScreen(0));
			// Reads from the mark set before the disabled click, which logged no hotspot event.
			// The secondary click found here must therefore come from this left click, which is
			// now the secondary button.
			Assert.True(Log().Substring(before).Contains("Event HotspotClickedSecondary: Data=100"));
		}

		[UnitTest]
		public void TestKeys()
		{
			StartInScene(3);

			// Escape and Space are pressed together; only keys bound in the input config produce
			// events.
			Input.SetKey(KeyCode.Escape, true);
			Input.SetKey(KeyCode.Space, true);
			RunFrames(2);
			AssertLogged("Event KeyDown: Data=Escape");
			Assert.Equal("Escape", Game.VariableSystem.GetStringValue(ReservedVariable.PressedKey.ToString()));
			Assert.False(Log().Contains("KeyPressed"), "KeyPressed only when enabled");
			// Sending the action runs two frames while Escape is still held, which raises
			// KeyPressed for it.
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
			// Gives the walk-to point a renderer alongside its entity id.
			point.AddComponent<MeshRenderer>();
			return point.AddComponent<WalkToPointComponent>();
		}

		private int Count(string text)
		{
			// Counts non-overlapping occurrences of the text: splitting on it gives one more piece
			// than there are matches. This hides the base class's Count inside this class.
			return Log().Split(text).Length - 1;
		}

		[UnitTest]
		public void TestHotspotsThroughTheSceneCamera()
		{
			// the scene's camera, which GameSystemUpdater hands to InputSystem and SnoopKeySystem, looks at the hotspot
			var sceneCamera = new GameObject("SceneCamera");
			// The scene camera stands at x 100 and looks down +z, so the hotspot at (100, 0, 10)
			// is at the centre of its view, where the mouse is placed below.
			sceneCamera.transform.position = new Vector3(100, 0, 0);
			sceneCamera.AddComponent<Camera>();
			sceneCamera.AddComponent<GameSystemUpdater>();
			var hotspot = Clickable<HotspotComponent>(100, 100);
			var point = WalkToPoint(21);
			AddTrigger("Hotspots.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetWalkToPoint, new IntIntData(100, 21)),
				Action(MynosActionType.SetHotspotReachable, new IntBoolData(100, false)));
			StartInScene(3);
			// (960, 540) is the screen centre, where the scene camera sees the hotspot.
			Input.SetMousePosition(new Vector3(960, 540, 0));
			RunFrames(2);

			Assert.Equal(point, hotspot.WalkToPoint);
			Assert.Equal(sceneCamera.GetComponent<Camera>(), Game.GetComponent<SnoopKeySystem>().SnoopKeyDrawCamera);
			Assert.Equal(0, Count("Event HotspotHovered: Data=100"));
			Send(MynosActionType.SetHotspotReachable, new IntBoolData(100, true));
			Assert.Equal(1, Count("Event HotspotHovered: Data=100"));
			// Switching hotspots off while the mouse rests on one adds no hover; switching them on
			// again hovers it anew, so the count goes from 1 to 2.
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

			Click(0, OnScreen(0));
			AssertLogged("Event HotspotClickedWithItem: Data=100");
			// Clicking the local item selects it and clears the active inventory item to None.
			Click(0, OnScreen(4));
			Assert.Equal(point, item.WalkToPoint);
			AssertLogged("Event LocalItemHovered: Data=200");
			AssertLogged("Event LocalItemClicked: Data=200");
			Assert.Equal("None", Game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()));
			Click(0, OnScreen(0));
			// The hotspot click now carries the local item's id of 200 in place of the hotspot's
			// id.
			AssertLogged("Event HotspotClickedWithLocalItem: Data=200");

			// The pair is the local item (200) and the hotspot it matches (100); the reserved
			// variables below record both, and LocalItemClicked is cleared to -1.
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
			// GUI rects measure y from the top and the mouse measures it from the bottom, so the
			// cursor's corner is matched against Screen.height minus the mouse y. The names are
			// joined in draw order.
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
			// The hotspot's action, and the local item's below, decide which cursor texture shows
			// while the mouse is over them.
			hotspot.Action = HotspotActionType.Use;
			Clickable<LocalItemComponent>(200, 4).Action = LocalItemActionType.View;
			StartInScene(3);
			Game.CursorTexture = new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "Arrow" };

			Assert.Equal("Arrow", CursorAt(away));
			Assert.Equal("Use", CursorAt(OnScreen(0)));
			Assert.Equal("View", CursorAt(OnScreen(4)));
			Send(MynosActionType.SetString, new SetStringActionData(ReservedVariable.ItemActive.ToString(), "key"));
			// With an item active, the item cursor takes the place of the action cursors, in a
			// hover variant over the hotspot.
			Assert.Equal("DefaultItem_Hover", CursorAt(OnScreen(0)));
			Assert.Equal("DefaultItem", CursorAt(away));
			Send(MynosActionType.ResetActiveItem);
			// Forcing a texture shows it whatever lies under the mouse, until ReleaseCursorTexture
			// brings back the normal cursor.
			Send(MynosActionType.ForceCursorTexture, new SetStringActionData("View", string.Empty));
			Assert.Equal("View", Cursor());
			Send(MynosActionType.ReleaseCursorTexture);
			Assert.Equal("Arrow", Cursor());
			// The first toggle hides the cursor, so nothing is drawn at its corner; the second
			// toggle shows it again.
			Send(MynosActionType.ToggleMouseCursor);
			Assert.Equal(string.Empty, Cursor());
			Send(MynosActionType.ToggleMouseCursor);

			var sprite = new GameObject("Sprite").AddComponent<AnimatedSpriteComponent>();
			sprite.SpriteTexture.Add(new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "SpriteFrame" });
			// A hover object set on the hotspot replaces its action cursor with the sprite's frame
			// texture.
			sprite.PathOfFirstFile = "SpriteFrame_1";
			hotspot.OptionalHoverTexture = sprite.gameObject;
			Assert.Equal("SpriteFrame", CursorAt(OnScreen(0)));
			Game.UseTwoClickCursor = true;
			Game.SecondaryCursorTexture = new Texture2D(8, 8, TextureFormat.RGB24, false) { name = "Ring" };
			// In two-click mode the secondary texture is drawn before the primary one, so it comes
			// first in the joined names.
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
			// An unreachable hotspot gets no snoop key, so only the key of hotspot 100 is ever
			// counted.
			unreachable.ReachAbleHotspot = false;
			unreachable.gameObject.AddComponent<SnoopKeyComponent>().SnoopKeyImage = image;
			StartInScene(3);

			Send(MynosActionType.ShowSnoopKeys);
			Assert.True(DrawnCount("SnoopKey") == 0, "the settings leave snoop keys off");
			Send(MynosActionType.ActivateSnoopKeys, true);
			Assert.Equal(1, DrawnCount("SnoopKey"));
			Vector3 hotspot = OnScreen(0);
			// The hotspot's screen point is flipped to GUI y before it is tested against the key's
			// rect.
			Assert.True(EngineHost.Drawn.First(d => d.Texture == image).Rect.Contains(new Vector3(hotspot.x, Screen.height - hotspot.y, 0)), "over the hotspot");
			// Switching hotspots off removes their snoop keys, and switching them on again lets
			// ShowSnoopKeys draw the keys once more.
			Send(MynosActionType.SetHotspotActive, false);
			Assert.Equal(0, DrawnCount("SnoopKey"));
			Send(MynosActionType.SetHotspotActive, true);
			Send(MynosActionType.HideSnoopKeys);
			Assert.Equal(0, DrawnCount("SnoopKey"));
			Send(MynosActionType.ShowSnoopKeys);
			Assert.Equal(1, DrawnCount("SnoopKey"));
			Send(MynosActionType.ShowInventory, true);
			// Opening the inventory stops the keys from being drawn over it.
			Assert.True(DrawnCount("SnoopKey") == 0, "not over the inventory");
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		/// <summary>A GUI button 108 pixels high, its lower left corner at x and y percent of the screen (off the screen if not given).</summary>
		private static GuiButton Button(GameObject parent, string name, float x = -100, float y = 0)
		{
			var button = Child(parent, name).AddComponent<GuiButton>();
			// The correction rect of (0, 0, 1, 1) is passed unchanged; the button's texture sits
			// in a child so the click area follows that texture.
			button.clickRectCorrection = new Rect(0, 0, 1, 1);
			button.gameObject.AddComponent<GUITexture>();
			var texture = Child(button.gameObject, "ButtonTexture").AddComponent<GuiTextureHelper>();
			// Positions are percent of the screen, so the default x of -100 places the button a
			// full screen width to the left, out of reach.
			texture.xPosInScreenPercent = x;
			texture.yPosInScreenPercent = y;
			// Ten percent of a screen 1080 high gives the 108 pixels in the summary.
			texture.heightInSceenPercent = 10;
			texture.alignmentY = GuiElementAlignmentY.bottom;
			return button;
		}

		/// <summary>
		/// The main character (id 1, Joe) and the inventory entity (id 50) as the scene holds them: the folder, whose back
		/// fills the screen, with its item area, tabs and buttons, and the items' hover and speech texts; its starter runs
		/// after the game's start, as the inventory's execution order says. Items are 108 pixels high, 216 apart, from the
		/// lower left corner.
		/// </summary>
		private void StartWithInventory(params string[] items)
		{
			var character = new GameObject("Joe");
			character.transform.position = new Vector3(0, 0, 10);
			character.AddComponent<EntityComponent>().Id = 1;
			character.AddComponent<CapsuleCollider>();
			var inventory = new GameObject("Inventory");
			inventory.AddComponent<EntityComponent>().Id = 50;
			var mediator = inventory.AddComponent<InventoryMediator>();
			mediator.joeId = 1;
			mediator.christineId = 2;
			mediator.columnWidth = 0;
			mediator.itemHeight = 10;
			// The item slot is 20 percent wide, so on a 1080-high screen an item sits 216 pixels
			// from the next, as the inventory test's positions show.
			mediator.itemSlotWidth = 20;
			var folder = Child(inventory, "Folder");
			folder.AddComponent<MoveInOutHelper>();
			var back = Child(Child(folder, "ItemArea"), "FolderBack").AddComponent<GuiTextureHelper>();
			back.xResolution = 16;
			back.yResolution = 9;
			back.alignmentY = GuiElementAlignmentY.bottom;
			Button(back.gameObject, "JoeInvButton");
			// The second character's tab, at 90 and 80 percent, has its lower left corner at
			// (1728, 864), so the click at (1740, 900) falls on it.
			Button(back.gameObject, "ChristineInvButton", 90, 80);
			Button(folder, "JoeCharacterButton");
			Button(folder, "ChristineCharacterButton");
			// The help button's lower left corner is the screen centre (960, 540), so the click at
			// (1000, 600) falls just inside it.
			Button(folder, "HelpButton", 50, 50);
			// At 70 percent, this button starts at x 1344, which the menu click at (1400, 600)
			// falls inside.
			Button(folder, "OpenMenuButton", 70, 50);
			Button(folder, "OpenMenuOptions");
			Button(folder, "OpenMenuLoadSave");
			GameObject hoverTexts = Child(inventory, "HoverTexts"), speakTexts = Child(inventory, "SpeakTexts");
			AddArt(items);
			for (int i = 0; i < items.Length; i++)
			{
				var hoverText = Child(hoverTexts, items[i]);
				hoverText.AddComponent<EntityComponent>().Id = 70 + i;
				hoverText.AddComponent<TextComponent>().Id = 3;
				Child(speakTexts, items[i]).AddComponent<EntityComponent>().Id = 60 + i;
			}

			AddTrigger("Character.xml", MynosEventType.GameStarted, Action(MynosActionType.SetMainCharacter, 1));
			// Runs no frames, so the inventory id and starter are set before the game's first
			// update, and the starter runs after the game as the summary says.
			StartInScene(0);
			Game.InventoryID = 50;
			new GameObject("InventoryStarter").AddComponent<InventoryStarter>();
			RunFrames(3);
		}

		[UnitTest]
		public void TestInventory()
		{
			StartWithInventory("key");

			Send(MynosActionType.AddItem, "key");
			RunFrames(10);
			AssertLogged("Event ItemAdded: Data=key");
			// Ten frames let the pick-up pop-up appear. Its centre x is checked against the main
			// character, who stands at x 0 and depth 10, like OnScreen(0).
			var popUp = EngineHost.Drawn.First(d => d.Kind == "GUITexture" && d.Texture.name == "key");
			Assert.True(Mathf.Abs(popUp.Rect.x + popUp.Rect.width / 2 - OnScreen(0).x) < 1, "above the main character");
			// In GUI coordinates, a centre above half the screen height means the pop-up lies in
			// the upper half.
			Assert.True(popUp.Rect.y + popUp.Rect.height / 2 < Screen.height / 2);
			Send(MynosActionType.ShowInventory, true);
			AssertLogged("Event InventoryShowing: Data=True");
			Assert.True(Game.VariableSystem.GetBoolValue(ReservedVariable.InventoryOpen.ToString()));
			Send(MynosActionType.LockInventory, true);
			Assert.True(GameObject.Find("Inventory").GetComponentsInChildren<GuiButton>().All(b => b.IsLocked));
			Send(MynosActionType.SetString, new SetStringActionData(ReservedVariable.ItemActive.ToString(), "key"));
			Send(MynosActionType.ResetActiveItem);
			Assert.Equal("None", Game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()));
			Send(MynosActionType.ShowInventory, false);
			// Forty frames let the folder move out before the inventory entity is deactivated.
			RunFrames(40);
			AssertLogged("Event InventoryShowing: Data=False");
			AssertLogged("Action DeactivateEntity: Data=50");
			Assert.False(GameObject.Find("Inventory") != null, "the closed inventory is deactivated");

			// Copies the main character's items to character 2 before the key is removed, so only
			// the second character still holds it.
			Send(MynosActionType.CopyInventory, new IntIntData(1, 2));
			Send(MynosActionType.RemoveItem, "key");
			Send(MynosActionType.AddItem, "map");
			Send(MynosActionType.ShowInventory, true);
			Send(MynosActionType.LockInventory, false);
			RunFrames(40);
			// Switches to the second character's tab, whose copied key is drawn once.
			Click(0, new Vector3(1740, 900, 0));
			Assert.Equal(1, DrawnCount("key"));
			Send(MynosActionType.ShowInventory, false);
			RunFrames(40);
			Send(MynosActionType.ShowInventory, true);
			Assert.Equal(0, DrawnCount("key"));
			// Reopening shows the main character again, where only map remains. It has no art, so
			// its texture is Default.
			Assert.True(DrawnCount("Default") == 1, "it opens on the main character's items");
		}

		[UnitTest]
		public void TestInventoryScreen()
		{
			var pinned = new GameObject("Pinned");
			var pin = new GameObject("Pinboard").AddComponent<PINInventory>();
			pin.gObjectList = new System.Collections.Generic.List<GameObject> { pinned };
			pin.VarName = "pinboard";
			StartWithInventory("key", "map");
			// The pinboard shows its objects only while the bool variable it watches is true.
			Assert.False(pinned.activeSelf, "shown by the variable");
			Send(MynosActionType.SetBool, new SetBoolActionData("pinboard", true));
			Assert.True(pinned.activeSelf);

			Send(MynosActionType.AddItem, "key");
			Send(MynosActionType.AddItem, "map");
			Send(MynosActionType.ShowInventory, true);
			// Parks the mouse away from the items and buttons so that no hover changes what is
			// drawn.
			Input.SetMousePosition(new Vector3(1000, 300, 0));
			RunFrames(2);
			string drawn = string.Join(" | ", EngineHost.Drawn);
			// Items 108 high at the bottom-left give GUI y = 1080 - 108 = 972; the second slot
			// starts 216 pixels to the right.
			Assert.True(drawn.Contains("GUITexture key (x:0.00, y:972.00") && drawn.Contains("GUITexture map (x:216.00, y:972.00"), drawn);
			// (54, 54) is the centre of the first slot; (270, 54) is 216 further right, the centre
			// of the second.
			Click(0, new Vector3(54, 54, 0));
			Assert.Equal("key", Game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()));
			Click(0, new Vector3(270, 54, 0));
			// With key active, clicking map sets it as the item to combine with, rather than as
			// the active item.
			Assert.Equal("map", Game.VariableSystem.GetStringValue(ReservedVariable.ItemToCombine.ToString()));
			AssertLogged("Event ItemCombined");
			// Clicking the active item again clears it.
			Click(0, new Vector3(54, 54, 0));
			Assert.Equal("None", Game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()));
			Click(0, new Vector3(1000, 600, 0));
			AssertLogged("Action ShowInventoryHelp: Data=True");
			// A right click on an item opens the combination context and speaks the item's text.
			Click(1, new Vector3(270, 54, 0));
			AssertLogged("Action CombContOpened");
			AssertLogged("Action SpeakTextById");
			// Sixty frames let the speech and the context settle before the menu button is
			// clicked.
			RunFrames(60);
			Click(0, new Vector3(1400, 600, 0));
			RunFrames(40);
			AssertLogged("Action ShowInventory: Data=False, Source=InventoryMediator.OnClickOpenMenu");
			AssertLogged("Action ShowMenu: Data=True, Source=InventoryMediator.OnClickOpenMenu");
		}

		[UnitTest]
		public void TestLoadingIconAndInventoryArtOfTheData()
		{
			StartWithInventory();
			Game.EventManager.QueueEvent(MynosActionType.ChangeScene, "Garden");
			// One frame after a scene change starts, the loading icon is in the drawn list.
			RunFrames(1);
			string drawn = string.Join(" | ", EngineHost.Drawn);
			Assert.True(drawn.Contains("Texture loading_animation_2 (x:1632.00, y:792.00, width:144.00"), drawn);

			Input.SetMousePosition(new Vector3(1000, 300, 0));
			Send(MynosActionType.AddItem, "map");
			Send(MynosActionType.ShowInventory, true);
			drawn = string.Join(" | ", EngineHost.Drawn);
			// Without any item art, map falls back to Default. The character tabs show the data
			// folder's art for the active main character and the inactive second one.
			Assert.True(drawn.Contains("GUITexture Default (x:0.00, y:972.00") && drawn.Contains("GUITexture INV-JOE_act_char1 ") && drawn.Contains("GUITexture INV-CHRISTINE_NONact_char1 "), drawn);
		}

		[UnitTest]
		public void TestADestroyedHotspotFreesItsId()
		{
			Clickable<HotspotComponent>(100, 0);
			StartInScene(3);
			// Destroying the entity must remove its id, so a new object can take the same id.
			Send(MynosActionType.DestroyEntity, 100);
			Assert.False(Game.EntitySystem.EntityIds.Contains(100), "the destroyed entity leaves the entity system");
			GameObject door = Clickable<HotspotComponent>(100, 4).gameObject;
			Game.EntitySystem.AddEntity(door);
			Assert.Equal(door, Game.EntitySystem.GetEntity(100));
		}

		[UnitTest]
		public void TestWhatTheMouseRayAndInputIgnore()
		{
			Clickable<HotspotComponent>(100, 0);
			// The glass sits on the line from the camera to hotspot 100 but is tagged to be
			// ignored by the mouse ray, so the click still reaches the hotspot.
			var glass = new GameObject("Glass");
			glass.transform.position = new Vector3(0, 0, 5);
			glass.AddComponent<BoxCollider>();
			glass.tag = InputSystem.raycastIgnoreTag;
			var wall = new GameObject("Wall");
			// The camera is at the origin and hotspot 101 at (8, 0, 10), so halfway, at depth 5,
			// the ray passes x 4, where the wall stands.
			wall.transform.position = new Vector3(4, 0, 5);
			wall.AddComponent<BoxCollider>();
			Clickable<HotspotComponent>(101, 8);
			StartInScene(3);

			Click(0, OnScreen(0));
			AssertLogged("Event HotspotClicked: Data=100");
			Click(0, OnScreen(8));
			Assert.False(Log().Contains("Data=101"), "the wall hides the hotspot behind it");
			// Looking behind objects lets the click reach the reachable hotspot through the wall,
			// for one click.
			Game.CheckHotspotsBehindObjects = true;
			Click(0, OnScreen(8));
			Assert.True(Count("Event HotspotClicked: Data=101") == 1, "a reachable hotspot behind the wall, where the game looks behind objects");
			Game.CheckHotspotsBehindObjects = false;
			// With the wall off, an ordinary click reaches 101, which brings the count to 2.
			wall.SetActive(false);
			Click(0, OnScreen(8));
			Assert.Equal(2, Count("Event HotspotClicked: Data=101"));
			Send(MynosActionType.IgnoreAllInput, true);
			int before = Log().Length;
			Click(0, OnScreen(0));
			// Neither the click nor the key after IgnoreAllInput may log any event.
			Input.SetKey(KeyCode.Escape, true);
			RunFrames(2);
			Assert.False(Log().Substring(before).Contains("Event"), "no input is taken");
		}
	}
}
