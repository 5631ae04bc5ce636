using System.Globalization;
using System.IO;
using System.Xml;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>The asset systems, the smart camera and the 2.5D scene helpers, on scene objects built as a scene holds them.</summary>
	public class AssetAndCameraTests : GameRunTestCase
	{
		/// <summary>A bundle of the stand-in: a file that lists its assets, which lie beside it.</summary>
		private static void Bundle(string path, params string[] assets)
		{
			// The path is relative to Application.dataPath. Creating the directory first lets
			// nested folders such as GameData/Sounds/Voice/INV exist before the list file is
			// written. The list holds one asset name per line, and every asset file gets the same
			// small content.
			string file = Path.Combine(Application.dataPath, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllLines(file, assets);
			foreach (string asset in assets)
			{
				File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), asset), "2");
			}
		}

		/// <summary>
		/// Looked up again on each read, by the IAssetSystem interface through
		/// GetSystemDerivedFrom, not by a concrete class.
		/// </summary>
		private IAssetSystem Assets
		{
			get { return Game.SystemManager.GetSystemDerivedFrom<IAssetSystem>(); }
		}

		[UnitTest]
		public void TestResourceAssetsLoadedAndFreed()
		{
			StartGame(1);
			var resources = Game.GetComponent<AssetResourceSystem>();
			Object skin = resources.LoadAssetByName("DefaultGuiSkin");
			Assert.True(skin is GUISkin, "found by name in Resources");
			// A second load by the same name must give the very same object, so loaded assets are
			// kept until freed.
			Assert.Equal(skin, resources.LoadAssetByName("DefaultGuiSkin"));
			resources.FreeAsset(skin);
			// ReferenceEquals compares identity only: after FreeAsset, the next load by that name
			// must build a new object.
			Assert.False(ReferenceEquals(skin, resources.LoadAssetByName("DefaultGuiSkin")), "loaded anew once freed");
			Assert.Null(resources.LoadAssetByName("Nothing"));
		}

		[UnitTest]
		public void TestSceneAndVoiceBundles()
		{
			Bundle("GameData/Sounds/Music/Hall.unity3d", "hall_theme.wav");
			Bundle("GameData/Sounds/SFX/Garden.unity3d", "birds.wav");
			Bundle("GameData/Sounds/Voice/Intro/english.unity3d", "hello.wav");
			// This bundle's extension is written with a capital U. The german/hallo assertion at
			// the end needs it found all the same.
			Bundle("GameData/Sounds/Voice/INV/german.Unity3d", "hallo.wav");
			// The waits space the steps out: Hall after 0.1, Garden 0.3 later, then the German
			// voice language after another 0.3. The three RunFrames blocks below check one step
			// each.
			AddTrigger("Scenes.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Wait, 0.1f),
				Action(MynosActionType.ChangeScene, "Hall"),
				Action(MynosActionType.Wait, 0.3f),
				Action(MynosActionType.ChangeScene, "Garden"),
				Action(MynosActionType.Wait, 0.3f),
				Action(MynosActionType.SetVoiceLanguage, "german"));

			StartGame(1);
			// Garden gets a dependency that lists the Intro voice scene. Switching to Garden must
			// therefore also load the Intro voice bundle, which is read back below as
			// english/hello.
			var shared = new AssetOverviewComponent.SceneAssetDependency();
			shared.VoiceAssetScenes.Add("Intro");
			Game.gameObject.AddComponent<AssetOverviewComponent>().Add("Garden", shared);
			RunFrames(8);
			Assert.True(Assets.LoadAssetByName("hall_theme") is AudioClip, "the scene's music");
			AssertLogged("Event SceneAssetsLoaded: Data=Hall");

			RunFrames(10);
			// Leaving Hall releases its music, so the same name now finds nothing, while Garden's
			// sound and the shared voice asset load.
			Assert.Null(Assets.LoadAssetByName("hall_theme"));
			Assert.NotNull(Assets.LoadAssetByName("birds"));
			Assert.NotNull(Assets.LoadAssetByName("english/hello"));
			AssertLogged("Event SceneAssetsReleased");

			RunFrames(10);
			Assert.NotNull(Assets.LoadAssetByName("german/hallo"));
			// Voice assets are named with their language folder in front, so the bare name finds
			// nothing.
			Assert.Null(Assets.LoadAssetByName("hello"));
		}

		[UnitTest]
		public void TestSmartCameraFollowsEntity()
		{
			var camera = new GameObject("Smart Camera");
			camera.AddComponent<EntityComponent>().Id = 20;
			camera.AddComponent<Camera>();
			// The speeds scale the camera's reaction to the hero's offset, as the expected values
			// below show.
			var smart = camera.AddComponent<SmartCameraComponent>();
			smart.SpeedTranslateLeftRight = 0.5f;
			smart.SpeedRotateLeftRight = 2f;
			camera.transform.position = new Vector3(0, 2, -10);
			camera.transform.rotation = Quaternion.Euler(25, 90, 0);
			var hero = new GameObject("Hero");
			hero.AddComponent<EntityComponent>().Id = 21;
			AddTrigger("Camera.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SnapSmartCamera, new IntIntData(20, 21)),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.ReleaseSmartCamera, 20));

			StartGame(3);
			hero.transform.position = new Vector3(-4, 0, 0);
			RunFrames(1);
			// The hero stands 4 units to the left. The expected values equal that offset times
			// each speed: 0.5 × 4 = 2 on x, and 90 + 2 × 4 = 98 degrees of yaw. The 25-degree
			// pitch stays as set.
			Near(2f, camera.transform.position.x);
			Near(98f, camera.transform.eulerAngles.y, 0.01f);
			Near(25f, camera.transform.eulerAngles.x, 0.01f);

			// By now the 0.5 wait has passed and ReleaseSmartCamera has run, so moving the hero to
			// x 4 must leave the camera at x 2.
			RunFrames(15);
			hero.transform.position = new Vector3(4, 0, 0);
			RunFrames(1);
			Near(2f, camera.transform.position.x);
		}

		[UnitTest]
		public void TestParallaxBackgroundFollowsCharacter()
		{
			var hero = new GameObject("Hero");
			hero.AddComponent<Mover>();
			var background = new GameObject("Background").AddComponent<BackgroundMove>();
			background.characterToFollow = hero;
			background.resolutionX = 2400;
			background.resolutionY = 1400;
			var sea = new GameObject("Sea").AddComponent<BackgroundMoveInfinite>();
			sea.backgroundToSynchronizeWith = background;
			sea.speed = 1f;
			sea.resolutionX = 1000;
			// The sea starts 5 units to the right; the drift check at the end measures from this
			// place.
			sea.transform.position = new Vector3(5, 0, 0);
			Camera main = Camera.main;
			var follow = main.gameObject.AddComponent<CameraFollowCharacter>();
			follow.backgroundToFollow = background;
			follow.mainCharacterToFocus = hero;
			main.transform.position = new Vector3(0, 1, -10);
			StartGame(1);
			// the props of a scene loaded after the game's start
			var prop = new GameObject("Barrel");
			prop.transform.position = new Vector3(1, 0, 5);
			var correction = prop.AddComponent<HotSpotCorrection>();
			correction.cameraBelongingTo = main.gameObject;
			correction.backgroundToFollow = background.gameObject;
			var sprite = new GameObject("Sprite");
			sprite.transform.localScale = new Vector3(1, 2, 1);
			var scaling = sprite.AddComponent<InScene2DPropCorrection>();
			scaling.cameraBelongingTo = main.gameObject;
			scaling.backgroundToFollow = background.gameObject;
			scaling.resolutionX = 200;

			RunFrames(2);
			// The infinite sea with resolution 1000 is expected to hold two child tiles.
			Assert.Equal(2, Children(sea.transform));
			Near(4f, sprite.transform.localScale.x);
			// The arrow key is held for four frames, which moves the Mover hero to x 2.
			Input.SetKey(KeyCode.RightArrow, true);
			RunFrames(4);
			Input.SetKey(KeyCode.RightArrow, false);
			RunFrames(1);

			Near(2f, hero.transform.position.x);
			// the background moves against the character, within its border
			Near(-2f * 0.05f * (2400 - 1200 * 16f / 9f) * 0.05f, background.transform.position.x);
			Assert.True(main.transform.position.x > 0, "the camera follows the character");
			Assert.True(prop.transform.position.x < 1, "the prop keeps aligned with the background");
			float drift = sea.transform.position.x - background.transform.position.x;
			Assert.True(drift > 5 && drift < 5.5f, "the sea drifts on from its place beside the background: " + drift);
			// EngineHost.Exceptions collects the exceptions thrown during the frames; joining them
			// gives a readable failure message.
			Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
		}

		[UnitTest]
		public void TestCharacterAndCameraFocusObservables()
		{
			// Starts the welcome dialogue after 0.2, between the two checks below, so the second
			// check runs while a dialogue is open.
			AddTrigger("Talk.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.StartDialogue, "welcome"));
			StartGame(1);
			var hero = new GameObject("Hero");
			hero.AddComponent<CharacterObservable>();
			var far = new GameObject("Far").AddComponent<BackgroundMove>();
			far.characterToFollow = hero;
			far.resolutionX = 2400;
			var focus = new GameObject("Focus").AddComponent<CameraFocusObservable>();
			focus.mainSetMainCam = Camera.main;
			var near = new GameObject("Near").AddComponent<BackgroundMove>();
			near.characterToFollow = focus.gameObject;
			near.resolutionX = 2400;
			// A mouse at x 1920 stands on the right of the screen, so the focus object moves right
			// and the near background to the left.
			Input.SetMousePosition(new Vector3(1920, 540, 0));

			hero.transform.position = new Vector3(3, 0, 0);
			RunFrames(2);
			// The far background follows the hero at x 3 with a factor of about 0.6667, which
			// gives about −2.
			Near(-3f * 0.6667f, far.transform.position.x, 0.01f);
			float followed = near.transform.position.x;
			Assert.True(followed < 0, "the focus follows the mouse to the right: " + followed);

			RunFrames(8);
			AssertLogged("Event DialogueStarted");
			Input.SetMousePosition(new Vector3(0, 540, 0));
			RunFrames(2);
			// Once the dialogue has started, moving the mouse to the left edge must leave the near
			// background where it was.
			Near(followed, near.transform.position.x);
		}

		[UnitTest]
		public void TestPlanesFitTheScreen()
		{
			var background = new GameObject("Backdrop").AddComponent<BackgroundCorrection>();
			var ui = new GameObject("UI Camera").AddComponent<Camera>();
			ui.orthographic = true;
			ui.orthographicSize = 60;
			var plane = new GameObject("Shine").AddComponent<OrthographicFullscreenPlane>();
			plane.cameraBelongingTo = ui;

			StartGame(2);
			// With orthographic size 60, the plane is expected at 12 × 16 / 9 + 0.1 ≈ 21.43 wide
			// and 12.1 deep. It sits 0.1 in front of the camera's near plane.
			Near(12f * 16f / 9f + 0.1f, plane.transform.localScale.x);
			Near(12.1f, plane.transform.localScale.z);
			Near(ui.near + 0.1f, plane.transform.position.z);
			Screen.SetResolution(1280, 720, false, 60);
			RunFrames(1);
			// After the resolution change and one frame, the backdrop's scale is expected to
			// follow the new screen.
			Assert.True(new Vector3(19.2f, 0, 12) == background.transform.localScale, "fitted to the new screen");
		}

		[UnitTest]
		public void TestClickGeometryOnLayerClick()
		{
			var navMesh = new GameObject("NavMesh");
			// The parent is set through the property, which keeps the world pose.
			new GameObject("Walkable").transform.parent = navMesh.transform;
			GameObject.CreatePrimitive(PrimitiveType.Cube).name = "Depth Check Plane";
			new GameObject("Click Geometry").AddComponent<ClickCheckGeometryCreator>();
			AddTrigger("Scene.xml", MynosEventType.GameStarted, Action(MynosActionType.ChangeScene, "Shore"));

			StartGame(6);
			int click = LayerMask.NameToLayer("Click");
			Assert.Equal(click, navMesh.transform.GetChild(0).gameObject.layer);
			Assert.True(GameObject.Find("Depth Check Plane").collider.isTrigger);
			Transform boxes = GameObject.Find("ClickBoxes").transform;
			// The creator is expected to build 40 click boxes under an object named ClickBoxes.
			Assert.Equal(40, Children(boxes));
			RaycastHit hit;
			// The mask 1 << click lets the ray hit only the Click layer; for layer 8 the mask
			// would be 256.
			Assert.True(Physics.Raycast(new Ray(new Vector3(2, 0, 0), Vector3.forward), out hit, 1000, 1 << click), "a click meets the geometry");
			Near(150f, hit.point.z);

			Transform box = boxes.GetChild(0);
			// Lifting one box off its place. Two frames later it must have dropped its Rigidbody
			// and disabled its updater.
			box.position = new Vector3(box.position.x, 0, 10);
			RunFrames(2);
			Assert.Null(box.GetComponent<Rigidbody>());
			Assert.False(box.GetComponent<ClickCheckGeometryUpdater>().enabled, "stopped where it fell");
		}

		[UnitTest]
		public void TestCamerasKeptAtSixteenToNine()
		{
			new GameObject("BG Camera").AddComponent<Camera>();
			new GameObject("Aspect").AddComponent<CameraAspectRatioScriptAdder>();
			var wide = new GameObject("Wide Camera").AddComponent<Camera>();
			wide.gameObject.AddComponent<BorderCleanerCameraComponent>();
			AddTrigger("Scene.xml", MynosEventType.GameStarted, Action(MynosActionType.Wait, 0.1f), Action(MynosActionType.ChangeScene, "Shore"));

			StartGame(1);
			// the player's window, after the game has applied the user's settings
			Screen.SetResolution(1024, 768, false, 60);
			RunFrames(8);
			Near(0.125f, Camera.main.rect.y);
			Near(0.75f, Camera.main.rect.height);
			// The BG camera and the camera with a BorderCleanerCameraComponent get no
			// CameraAtAspectRatioKeeper, so the wide camera keeps the full height.
			Assert.Null(GameObject.Find("BG Camera").GetComponent<CameraAtAspectRatioKeeper>());
			Assert.Null(wide.GetComponent<CameraAtAspectRatioKeeper>());
			Assert.True(wide.rect.height == 1f, "the border cleaner's camera fills the screen");

			Screen.SetResolution(2560, 1080, true, 60);
			var late = new GameObject("Late Camera").AddComponent<Camera>();
			late.gameObject.AddComponent<CameraAtAspectRatioKeeper>();
			// No frame runs here: the keeper must set the rect as soon as it is added. At 2560 ×
			// 1080 the aspect is ≈ 2.370, and (16/9) / 2.370 = 0.75. So the side border is (1 −
			// 0.75) × 0.5 = 0.125.
			Near((1f - (16f / 9f) / (2560f / 1080f)) * 0.5f, late.rect.x);
		}

		[UnitTest]
		public void TestAlcatrazCreatorBuildsAScene()
		{
			GameObject camera = AlcatrazCreator.CreateCamera("Character Camera", 2, new Vector3(0, 1, -10), "Character", false, 40, 0.3f, 1000, 10, 180);
			GameObject click = AlcatrazCreator.createClickCamera(new Vector3(0, 1, -10), 40, 0.3f, 1000, 10, 180);
			GameObject ui = AlcatrazCreator.CreateUICamera();
			GameObject background = AlcatrazCreator.CreateBackground("Sky", 10, "Background", new Texture2D(4, 4, TextureFormat.RGB24, false));
			GameObject light = AlcatrazCreator.CreateLight("Character");
			GameObject text = AlcatrazCreator.CreateGuiText();
			var hero = new GameObject("Hero");
			hero.AddComponent<Mover>();
			background.GetComponent<BackgroundMove>().characterToFollow = hero;
			click.GetComponent<NavmeshClickCamera>().backgroundToFollow = background.GetComponent<BackgroundMove>();
			camera.GetComponent<CameraFollowCharacter>().backgroundToFollow = background.GetComponent<BackgroundMove>();
			camera.GetComponent<CameraFollowCharacter>().mainCharacterToFocus = hero;

			StartGame(3);
			int layer = LayerMask.NameToLayer("Character");
			Assert.Equal("Main set/Cameras/Character Camera", ScenePath(camera));
			// The culling mask must hold only the Character layer's bit.
			Assert.Equal(1 << layer, camera.camera.cullingMask);
			Assert.NotNull(camera.transform.Find("BackgroundProjection").renderer.sharedMaterial);
			Assert.Equal("Global/Cameras/ClickCamera", ScenePath(click));
			// The click camera carries the MainCamera tag and is expected to have no children.
			Assert.Equal("MainCamera", click.tag);
			Assert.Equal(0, Children(click.transform));
			Assert.Equal("Global/Cameras/UICamera", ScenePath(ui));
			Assert.Equal("Main set/Layer props/Sky", ScenePath(background));
			Assert.Null(background.GetComponent<MeshCollider>());
			Assert.Equal(210f, background.transform.position.z);
			Assert.Equal(1 << layer, light.light.cullingMask);
			Assert.Equal("Main set/Lights/Light", ScenePath(light));
			Assert.Equal("Hi there!", text.guiText.text);
			Assert.NotNull(GameObject.Find("Main set").GetComponent<EntityComponent>());
			Assert.Equal(0, EngineHost.Exceptions.Count);

			var xml = new XmlDocument();
			xml.LoadXml("<set><color>0.5, 0.25, 1, 1</color><position>1, 2.5, -3</position></set>");
			// The current culture is replaced for the reads below. The finally block puts it back
			// so that later tests parse numbers as before.
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// a machine that writes a half as "0,5" and groups thousands with a period
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Color color = AlcatrazImportUtils.ReadColorFromNode(xml.DocumentElement.FirstChild);
				// The node text uses periods as decimal points. Under de-DE a culture-bound parse
				// would misread 0.5, so these checks show the readers ignore the current culture.
				Assert.True(color.r == 0.5f && color.g == 0.25f && color.b == 1f, "colour " + color);
				Vector3 position = AlcatrazImportUtils.ReadVec3FromNode(xml.DocumentElement.LastChild);
				Assert.True(new Vector3(1, 2.5f, -3) == position, "position " + position);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// Counts through the Transform's enumerator, which yields its direct children only.
		/// </summary>
		private static int Children(Transform parent)
		{
			int count = 0;
			foreach (Transform child in parent)
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Recurses up the parents and joins the names with slashes, root first, for example Main
		/// set/Cameras/Character Camera.
		/// </summary>
		private static string ScenePath(GameObject g)
		{
			return g.transform.parent == null ? g.name : ScenePath(g.transform.parent.gameObject) + "/" + g.name;
		}

		[UnitTest]
		public void TestDebugSphereLivesItsLifetime()
		{
			StartGame(1);
			MynosDebugObjects.GetDebugSphere(new Vector3(1, 2, 3), Color.red, 0.5f, 0.5f);
			// The sphere is expected as the first child of a MynosDebugObjects root.
			GameObject sphere = GameObject.Find("MynosDebugObjects").transform.GetChild(0).gameObject;
			Assert.True(new Vector3(1, 2, 3) == sphere.transform.position);
			Assert.Equal(Color.red, sphere.renderer.material.color);
			Assert.Null(sphere.GetComponent<SphereCollider>());
			// After 20 frames the sphere is expected to be destroyed, so the reference reads as
			// null.
			RunFrames(20);
			Assert.Null(sphere);
		}

		[UnitTest]
		public void TestDebugSpheresKeepTheirColours()
		{
			StartGame(1);
			MynosDebugObjects.GetDebugSphere(Vector3.zero, Color.red, 0.5f);
			MynosDebugObjects.GetDebugSphere(Vector3.one, Color.blue, 0.5f);
			Transform root = GameObject.Find("MynosDebugObjects").transform;
			// Each sphere keeps its own colour, and children stand in creation order: red first,
			// blue second.
			Assert.Equal(Color.red, root.GetChild(0).renderer.material.color);
			Assert.Equal(Color.blue, root.GetChild(1).renderer.material.color);
		}
	}
}
