using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Systems.LipSync;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>The animation jobs: entities' clips, idle/talk/walk, pause, locomotion, sprites, lip sync and the face.</summary>
	public class AnimationTests : GameRunTestCase
	{
		/// <summary>A scene's character: an entity with a legacy Animation holding the named clips (1 s each unless named "name:seconds").</summary>
		private static GameObject Character(int id, params string[] clips)
		{
			var character = new GameObject("Character" + id);
			character.AddComponent<EntityComponent>().Id = id;
			var animation = character.AddComponent<Animation>();
			foreach (string clip in clips)
			{
				string[] nameAndLength = clip.Split(':');
				// float.Parse uses the current culture. Whole-second lengths such as "wave:2" read
				// the same under the de-DE culture that some tests set, and "bow" with no length
				// gets 1 s.
				animation.AddClip(new AnimationClip { name = nameAndLength[0], length = nameAndLength.Length > 1 ? float.Parse(nameAndLength[1]) : 1f }, nameAndLength[0]);
			}
			return character;
		}

		/// <summary>A character for AdvancedAnimationSystem: bones (hips, spine), its locomotion clips and a nav mesh agent.</summary>
		private static AdvancedAnimationComponent AdvancedCharacter(int id)
		{
			GameObject robot = Character(id, "point:5");
			robot.AddComponent<NavMeshAgent>();
			var hips = new GameObject("Hips").transform;
			hips.parent = robot.transform;
			var spine = new GameObject("Spine").transform;
			spine.parent = hips;
			var advanced = robot.AddComponent<AdvancedAnimationComponent>();
			advanced.RootBone = hips;
			advanced.UpperBodyBone = spine;
			advanced.IdleAni = new AnimationClip { name = "idle" };
			advanced.WalkAni = new AnimationClip { name = "walk" };
			advanced.TurnOnSpotLeft90Ani = new AnimationClip { name = "turnLeft" };
			advanced.TurnOnSpotRight90Ani = new AnimationClip { name = "turnRight" };
			advanced.TurnOnSpotLeft180Ani = new AnimationClip { name = "turnLeft180" };
			advanced.TurnOnSpotRight180Ani = new AnimationClip { name = "turnRight180" };
			advanced.WalkTurn180LeftAni = new AnimationClip { name = "hardTurn" };
			return advanced;
		}

		private static AnimationData Clip(int id, string name, bool wait = false)
		{
			return new AnimationData { EntityId = id, AnimationName = name, WaitToFinish = wait };
		}

		private static bool Playing(GameObject character, string clip)
		{
			return character.GetComponent<Animation>().IsPlaying(clip);
		}

		[UnitTest]
		public void TestPlayCrossFadeIdleAndWaitForTheClip()
		{
			var hero = Character(1, "idle", "wave:2", "bow");
			GameObject robot = AdvancedCharacter(2).gameObject;
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ShowGesture, new GestureData { EntityId = 2, AnimationName = "point", SelectedMask = GestureData.GestureMask.UpperBody }),
				Action(MynosActionType.PlayAnimation, Clip(1, "wave", true)),
				Action(MynosActionType.SetBool, new SetBoolActionData("waved", true)),
				Action(MynosActionType.CrossFadeAnimation, Clip(1, "bow")));

			StartGame(30);
			Assert.True(Playing(hero, "wave"));
			Assert.True(Playing(robot, "point") && Playing(robot, "idle"), "the gesture plays over the idle");
			// The upper-body gesture is expected on layer 999, above the idle it plays over.
			Assert.Equal(999, robot.GetComponent<Animation>()["point"].layer);
			Assert.False(Game.VariableSystem.GetBoolValue("waved"), "the next action waits for the clip's 2 s");
			RunFrames(40);
			Assert.True(Game.VariableSystem.GetBoolValue("waved"));
			Assert.True(Playing(hero, "bow"));
			// The AnimationDone log carries the clip name, with the entity id 1 as its value.
			AssertLogged("Event AnimationDone: Data=Variable name: wave, value: 1");
			RunFrames(40);
			// By now the 1 s bow has ended too, so the triggering variables name it and entity 1.
			Assert.Equal("bow", Game.VariableSystem.GetStringValue(ReservedVariable.TriggeringAnimationName.ToString()));
			Assert.Equal(1, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringAnimationEntityID.ToString()));

			// A queued event only takes effect once a frame runs, and one frame is enough here.
			Game.EventManager.QueueEvent(MynosActionType.PlayAnimationIdle, 1);
			RunFrames(1);
			Assert.True(Playing(hero, "idle"));
			Assert.Equal((int)WrapMode.Loop, (int)hero.GetComponent<Animation>()["idle"].wrapMode);
		}

		[UnitTest]
		public void TestAdvancedAnimationTurnsOnTheSpotThenWalksAndHardTurns()
		{
			// characters that the advanced systems leave out, ahead of the robot: no upper body bone, a disabled agent, no agent
			AdvancedCharacter(15).UpperBodyBone = null;
			AdvancedCharacter(16).GetComponent<NavMeshAgent>().enabled = false;
			Object.DestroyImmediate(AdvancedCharacter(17).GetComponent<NavMeshAgent>());
			AdvancedAnimationComponent robot = AdvancedCharacter(2);
			// Turned 40 degrees aside so the test can see the upper body brought back in line with
			// the body.
			robot.UpperBodyBone.localRotation = Quaternion.Euler(0, -40, 0);
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.MoveTo, new IntVector3FData(2, new Vector3F(10, 0, 2))));

			StartGame(2);
			Assert.Equal((int)AdvancedAnimationSystem.MoveAnimationState.turnOnSpotRight90, (int)robot.CurrentState);
			Assert.True(Playing(robot.gameObject, "turnRight"));
			Assert.Equal(Vector3.zero, robot.transform.position);
			RunFrames(30);
			Assert.Equal((int)AdvancedAnimationSystem.MoveAnimationState.walk, (int)robot.CurrentState);
			Assert.True(Playing(robot.gameObject, "walk"));
			Assert.True(robot.transform.forward.x > 0.95f, "turned toward the destination");
			Assert.True(Vector3.Angle(robot.UpperBodyBone.forward, robot.transform.forward) < 5f, "the upper body turned back to the body's front");

			// Walking toward +x, the robot has (-10, 0, 0) almost straight behind it. So the
			// walking hard turn is expected instead of a turn on the spot.
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(2, new Vector3F(-10, 0, 0)));
			RunFrames(2);
			Assert.Equal((int)AdvancedAnimationSystem.MoveAnimationState.hardTurn, (int)robot.CurrentState);
			Assert.True(Playing(robot.gameObject, "hardTurn"));
		}

		[UnitTest]
		public void TestSkippingAWaitedAnimationGoesToIdleAtOnce()
		{
			GameObject hero = Character(13, "idle", "wave:3");
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.PlayAnimation, Clip(13, "wave", true)),
				Action(MynosActionType.SetBool, new SetBoolActionData("waved", true)));
			// A second trigger on the same event skips the first one's waited 3 s wave after 0.5
			// s. The skip lets "waved" be set long before the clip could end, and starts the idle
			// at once.
			AddTrigger("Skip.xml", MynosEventType.GameStarted, Action(MynosActionType.Wait, 0.5f), Action(MynosActionType.SkipCurrentActions));

			StartGame(20);
			Assert.True(Game.VariableSystem.GetBoolValue("waved"));
			Assert.True(Playing(hero, "idle"));
			AssertLogged("Action PlayAnimationIdle: Data=13, Source=AnimationSystem.OnSkipAnimation");
		}

		[UnitTest]
		public void TestIdleTalkAndWalkAnimationsPerEntity()
		{
			GameObject hero = Character(3, "idle", "sit", "stand", "talk", "chat", "walk", "run", "wave");
			hero.AddComponent<NavMeshAgent>();
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetIdleAnimation, new SetIntActionData("sit", 3)),
				Action(MynosActionType.SetTalkAnimation, new SetIntActionData("chat", 3)),
				Action(MynosActionType.SetWalkAnimation, new SetIntActionData("run", 3)),
				Action(MynosActionType.SetAnimationFrameReachedListener, new EntityIntBoolBoolStringData { EntityID = 3, Integer = 15, String = "wave" }),
				Action(MynosActionType.PlayAnimationIdle, 3),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, TextMsg = "Hello" }),
				Action(MynosActionType.MoveTo, new IntVector3FData(3, new Vector3F(20, 0, 0))),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.StopEntityMovement, 3),
				Action(MynosActionType.SetDefaultIdleAnimation, "stand"),
				Action(MynosActionType.ClearIdleAnimation, 3),
				Action(MynosActionType.PlayAnimation, Clip(3, "wave")));

			StartGame(15);
			Assert.True(Playing(hero, "sit"), "the entity's own idle");
			RunFrames(30);
			Assert.True(Playing(hero, "chat"), "the entity's own talk");
			RunFrames(60);
			Assert.True(Playing(hero, "run"), "the entity's own walk");
			RunFrames(40);
			Assert.True(Playing(hero, "wave"));
			Assert.Equal(15, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringFrame.ToString()));
			// This log line shows the frame 15 as the minimal value and the entity id 3 as the
			// maximal value.
			AssertLogged("Event AnimationFrameReached: Data=Variable name: wave, minimal value: 15, maximal value: 3");
			RunFrames(20);
			Assert.True(Playing(hero, "stand"), "the default idle, once the entity's own is cleared");
		}

		[UnitTest]
		public void TestASceneChangeForgetsOwnIdlesButKeepsLastingFrameListeners()
		{
			GameObject hero = Character(14, "idle", "sit", "stand", "wave");
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetIdleAnimation, new SetIntActionData("sit", 14)),
				Action(MynosActionType.SetDefaultIdleAnimation, "stand"),
				Action(MynosActionType.SetAnimationFrameReachedListener, new EntityIntBoolBoolStringData { EntityID = 14, Integer = 6, SecondBool = true, String = "wave" }),
				Action(MynosActionType.ChangeScene, "Hall"));
			AddTrigger("Hall/Enter.xml", MynosEventType.EnteredSceneFirstTime,
				Action(MynosActionType.PlayAnimation, new AnimationData { EntityId = 14, AnimationName = "wave", Loop = true }));
			AddSceneList("Hall", "Hall");

			StartGame(20);
			Assert.Equal("Hall", Application.loadedLevelName);
			Assert.True(Playing(hero, "wave"));
			Assert.Equal(6, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringFrame.ToString()));
			Game.EventManager.QueueEvent(MynosActionType.PlayAnimationIdle, 14);
			RunFrames(1);
			Assert.True(Playing(hero, "idle"), "neither the entity's own idle nor the default one of the last scene");
		}

		[UnitTest]
		public void TestPauseFreezesAndResumesAnimations()
		{
			GameObject hero = Character(4, "wave:2");
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.PlayAnimation, Clip(4, "wave")),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.PauseGame, true));
			AnimationState wave = hero.GetComponent<Animation>()["wave"];

			StartGame(30);
			float pausedAt = wave.time;
			RunFrames(60);
			Assert.True(wave.enabled);
			Assert.Equal(pausedAt, wave.time);
			// Pausing keeps the clip enabled but sets its speed to 0, so its time stays where it
			// was.
			Assert.Equal(0f, wave.speed);

			Game.EventManager.QueueEvent(MynosActionType.PauseGame, false);
			RunFrames(30);
			Assert.Equal(1f, wave.speed);
			// Back at normal speed, the 30 frames must carry the clip more than 0.9 s past its
			// paused time.
			Assert.True(wave.time > pausedAt + 0.9f);
			RunFrames(30);
			Assert.False(wave.enabled, "played to its end");
		}

		[UnitTest]
		public void TestAnimationCheckingPutsCharactersBackToIdle()
		{
			GameObject hero = Character(5, "idle", "wave");
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.PlayAnimation, Clip(5, "wave")));

			StartGame(20);
			Assert.True(Playing(hero, "wave"));
			RunFrames(20);
			Assert.True(Playing(hero, "idle"));
			// The wave is not waited on and nothing follows it, so the idle comes from
			// AnimationCheckingSystem, as the logged source shows.
			AssertLogged("Action PlayAnimationIdle: Data=5, Source=AnimationCheckingSystem.Update");
		}

		/// <summary>A scene's flip-book sprite entity: the data's two 2x1-tile frames sparkle_01/02, 4 frames at 10 per second.</summary>
		private static AnimatedSpriteComponent Sprite(int id)
		{
			var sprite = new GameObject("Sprite" + id);
			sprite.AddComponent<EntityComponent>().Id = id;
			sprite.transform.position = new Vector3(100, 50, 0);
			var component = sprite.AddComponent<AnimatedSpriteComponent>();
			component.PathOfFirstFile = "sparkle_01";
			component.TileCount = new Vector2(2, 1);
			component.FrameCount = 4;
			component.FramesPerSecond = 10;
			return component;
		}

		[UnitTest]
		public void TestAnimatedSpritesOnAMeshAndAsOverlay()
		{
			AnimatedSpriteComponent onMesh = Sprite(6);
			onMesh.In3DSpace = true;
			GameObject visualization = GameObject.CreatePrimitive(PrimitiveType.Plane);
			visualization.name = "Visualization";
			visualization.transform.parent = onMesh.transform;
			AnimatedSpriteComponent overlay = Sprite(7);
			AnimatedSpriteComponent tenTextures = Sprite(8);
			// One tile per texture and 10 frames need sparkle_01 to sparkle_10. The data only has
			// 01 and 02, so 03 to 10 are made below.
			tenTextures.TileCount = new Vector2(1, 1);
			tenTextures.FrameCount = 10;
			string textures = Path.Combine(Application.dataPath, "GameData/Textures/Alcatraz");
			for (int number = 3; number <= 10; number++)
			{
				// File.Copy without overwrite throws if the file exists, so the test data must not
				// already hold sparkle_03 to sparkle_10.
				File.Copy(Path.Combine(textures, "sparkle_01.png"), Path.Combine(textures, "sparkle_" + number.ToString("00") + ".png"));
				File.AppendAllText(Path.Combine(textures, "Global.Unity3d"), "sparkle_" + number.ToString("00") + ".png\n");
			}
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.ShowAnimatedSprite, new IntBoolBoolData(6, true, true)),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.PauseAnimatedSprite, new IntFloatData(6, 1f)));

			StartGame(40);
			Material material = visualization.renderer.sharedMaterial;
			Assert.Equal(1, onMesh.CurrentFrame);
			Assert.Equal("sparkle_01", material.mainTexture.name);
			// With 2x1 tiles a frame covers half the width, giving scale (0.5, 1). Frame 1 is the
			// second tile of sparkle_01, so its offset is u = 0.5. Frame 2 moves on to sparkle_02.
			Assert.Equal(new Vector2(0.5f, 0), material.mainTextureOffset);
			Assert.Equal(new Vector2(0.5f, 1), material.mainTextureScale);
			RunFrames(15);
			Assert.Equal(1, onMesh.CurrentFrame);
			RunFrames(8);
			Assert.Equal(2, onMesh.CurrentFrame);
			Assert.Equal("sparkle_02", material.mainTexture.name);

			// The last flag is false here, so this overlay sprite plays once and ends; sprites 6
			// and 8 are shown with it true.
			Game.EventManager.QueueEvent(MynosActionType.ShowAnimatedSprite, new IntBoolBoolData(7, true, false));
			RunFrames(2);
			Assert.True(onMesh.gameObject.activeSelf, "showing a sprite leaves the others running");
			// The overlay is drawn at the sprite's position (100, 50).
			Assert.Equal("Texture sparkle_01 " + new Rect(100, 50, 32, 32), EngineHost.Drawn[0].ToString());
			RunFrames(8);
			Assert.Equal("sparkle_02", EngineHost.Drawn[0].Texture.name);
			Assert.Equal("sparkle_01", material.mainTexture.name);
			RunFrames(20);
			Assert.False(EngineHost.Drawn.Any(d => d.Kind == "Texture"), "a sprite that doesn't loop ends");
			Assert.Equal(7, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringEntity.ToString()));
			AssertLogged("Event AnimatedSpriteEnded: Data=7");

			Game.EventManager.QueueEvent(MynosActionType.ShowAnimatedSprite, new IntBoolBoolData(8, true, true));
			RunFrames(45);
			// At 10 frames per second the 10 frames take 1 s, and the last texture loaded is
			// sparkle_10.
			Assert.Equal("sparkle_10", tenTextures.SpriteTexture.Last().name);
		}

		/// <summary>A speaking character's face: a jaw that each viseme opens by 20 degrees (the rest pose by none) and a smile that lifts the cheek.</summary>
		private static LipSyncComponent Face(GameObject character)
		{
			var jaw = new GameObject(LipSyncComponent.JawJointName).transform;
			jaw.parent = character.transform;
			var cheek = new GameObject("Cheek").transform;
			cheek.parent = character.transform;
			var face = character.AddComponent<LipSyncComponent>();
			foreach (string viseme in VisemeXML.VisemeSets.PrestonBlair.PrestonSet)
			{
				var open = new DifferenceTransform(jaw, Vector3.zero, jaw.rotation, new Vector3(viseme == "rest" ? 0 : 20, 0, 0));
				face.VisemeInfos.Add(new Visem(new List<DifferenceTransform> { open }, viseme));
			}
			var lift = new DifferenceTransform(cheek, new Vector3(0, -0.01f, 0), cheek.rotation, Vector3.zero);
			face.Emotions.Add(new Emotion(new List<DifferenceTransform> { lift }, "smile"));
			return face;
		}

		[UnitTest]
		public void TestLipSyncFollowsTheVisemesAndEmotionsBlend()
		{
			GameObject anna = Character(9, "idle", "talk");
			LipSyncComponent face = Face(anna);
			Transform jaw = anna.transform.Find(LipSyncComponent.JawJointName);
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.PlayAnimationIdle, 9),
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 9, SoundName = "hello", TextMsg = "Hello" }));

			CultureInfo culture = CultureInfo.CurrentCulture;
			// A culture with decimal commas checks that the viseme files still read. The old
			// culture comes back in finally, so later tests are not affected.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				StartGame(8);
				// The viseme file is found by the sound's name: "hello" gives hello_viseme.
				Assert.Equal("hello_viseme", face.XMLsource.name);
				Assert.Equal("E", face.CurViseme.Vis);
				Assert.True(jaw.localEulerAngles.x > 10f, "the jaw opens");
				RunFrames(15);
				Assert.Equal("O", face.CurViseme.Vis);
				Assert.True(face.IsSpeaking);
				RunFrames(15);
				Assert.False(face.IsSpeaking, "the voice has ended");
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}

			// With a 0.5 s duration, the test expects full progress after 12 frames and 0 again 30
			// frames later.
			Game.EventManager.QueueEvent(MynosActionType.SetEmotion, new EmotionData { EntityId = 9, Duration = 0.5f });
			RunFrames(12);
			Assert.Equal(1f, face.Emotions[0].Progress);
			Assert.True(anna.transform.Find("Cheek").localPosition.y > 0.05f, "the smile lifts the cheek");
			RunFrames(30);
			Assert.True(face.Emotions[0].Progress == 0f, "blended back after its 0.5 s");

			Game.EventManager.QueueEvent(MynosActionType.SpeakTextLipSynced, new SpeechActionData { EntityId = 9, SoundName = "bye", TextMsg = "Bye" });
			RunFrames(2);
			Assert.Equal(LipSyncSystem.EmergencyVisemeXMLFile, face.XMLsource.name);

			// With dynamic speed off, a pitch of 2 on the source must leave MoveSpeed unchanged.
			face.DynamicLipSyncSpeed = false;
			float speed = face.MoveSpeed;
			anna.GetComponent<AudioSource>().pitch = 2f;
			Game.EventManager.QueueEvent(MynosActionType.SpeakText, new SpeechActionData { EntityId = 9, SoundName = "hello", TextMsg = "Hello" });
			RunFrames(10);
			Assert.True(face.IsSpeaking);
			Assert.Equal(speed, face.MoveSpeed);
		}

		[UnitTest]
		public void TestVisemeTimelinesAreBuiltCleanedAndLoaded()
		{
			string file = Path.Combine(Path.GetTempPath(), "line_viseme");
			List<Viseme> timeline, edited;
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal("1,5", (1.5).ToString()); // the culture's data is there: decimals with a comma
				// VisemeXML holds its document statically; clearing it first keeps nodes from
				// earlier tests out.
				VisemeXML.ClearXmlDoc();
				VisemeXML.SaveXMLFile(file, new List<Viseme> { new Viseme(0, 1.5, "AI") });
				// This save replaces the first one's file. Of these six entries, the 0.02 s M, the
				// 0.01 s L and the closing 0.02 s M are cleaned out, and the two E's are merged.
				// That leaves E 0-0.4 and O 0.4-0.8, as asserted below.
				VisemeXML.SaveXMLFile(file, new List<Viseme> { new Viseme(0, 0.02, "M"), new Viseme(0.02, 0.2, "E"), new Viseme(0.2, 0.4, "E"), new Viseme(0.4, 0.41, "L"), new Viseme(0.41, 0.8, "O"), new Viseme(0.8, 0.82, "M") }, 50);
				var document = new XmlDocument();
				document.Load(file + ".xml");
				timeline = VisemeXML.ConvertXMLDocToVisemeList(document);
				// The duration is written with a point even under de-DE.
				Assert.Equal("0.4", document.FirstChild.FirstChild.Attributes[VisemeXML.ATTRIBUTE_DURATION_NAME].Value);
				// Appends rest 0.8-1 to the in-memory document only, after the cleaned timeline.
				VisemeXML.CreateAndAppendNodeUnderRoot("rest", 0.8, 1);
				edited = VisemeXML.ConvertXMLDocToVisemeList(VisemeXML.XmlDoc);
				Assert.True(VisemeXML.PrintXMLDoc(VisemeXML.XmlDoc).Contains("startingPoint = \"0\" endPoint = \"0.4\""), "the print shows the cleaned timeline");
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Equal("E 0-0.4 O 0.4-0.8", string.Join(" ", timeline.Select(v => v.Vis + " " + v.Start + "-" + v.End)));
			Assert.Equal("E 0-0.4 O 0.4-0.8 rest 0.8-1", string.Join(" ", edited.Select(v => v.Vis + " " + v.Start + "-" + v.End)));

			List<Viseme> random = VisemeXML.GenerateRandomVisemeList(2f, 0.1f, 10);
			Assert.Equal(2.0, random.Last().End);
			// Starts at 2 so that random[i - 2] is a valid index.
			for (int i = 2; i < random.Count; i++)
			{
				Assert.Equal(random[i - 1].End, random[i].Start);
				Assert.True(random[i].Index >= 0 && random[i].Index != random[i - 1].Index && random[i].Index != random[i - 2].Index, "no viseme thrice in a row");
			}
		}

		[UnitTest]
		public void TestAnimationEventsBecomeFrameReachedVariables()
		{
			var hero = new GameObject("Hero");
			hero.AddComponent<EntityComponent>().Id = 10;
			var model = new GameObject("Model");
			model.transform.parent = hero.transform;
			var step = new AnimationClip { name = "step" };
			// "step#12" holds the clip name and the frame number, as the asserts below read them.
			step.AddEvent(new AnimationEvent { functionName = "OnAnimationEvent", stringParameter = "step#12", time = 0.5f });
			// The Animation sits on a child of the entity, and entity 10 is expected to be found
			// from its parent.
			model.AddComponent<Animation>().AddClip(step, "step");
			model.AddComponent<AnimationEventComponent>();
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.PlayAnimation, Clip(10, "step")));

			StartGame(30);
			Assert.Equal(10, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringAnimationEntityID.ToString()));
			Assert.Equal(12, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringFrame.ToString()));
			Assert.Equal("step", Game.VariableSystem.GetStringValue(ReservedVariable.TriggeringAnimationName.ToString()));
		}

		[UnitTest]
		public void TestLipSyncComponentOpensTheMouthByLoudness()
		{
			GameObject bob = Character(11, "talk");
			var mouth = new GameObject("Mouth").transform;
			mouth.parent = bob.transform;
			var lipSync = bob.AddComponent<LipSync>();
			lipSync.mouth = mouth;
			lipSync.audioSource = bob.AddComponent<AudioSource>();
			lipSync.animation = bob.GetComponent<Animation>();
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 11, SoundName = "hello", TextMsg = "Hello", LoopAnimation = true }));

			StartGame(9);
			Assert.True(mouth.localEulerAngles.z > 30f, "a loud syllable opens the mouth");
			RunFrames(8);
			Assert.True(mouth.localEulerAngles.z < 25f, "the pause between syllables closes it a bit");
			RunFrames(20);
			Assert.True(mouth.localEulerAngles.z == 0f, "closed once the voice has ended");
		}

		[UnitTest]
		public void TestHeadLooksAtItsTarget()
		{
			GameObject bob = Character(12, "idle");
			// Inactive while the components are added and wired, so in Unity their start-up waits
			// for SetActive(true), with every field already set.
			bob.SetActive(false);
			var head = new GameObject("Head").transform;
			head.parent = bob.transform;
			head.localPosition = new Vector3(0, 1.7f, 0);
			var door = new GameObject("Door").transform;
			door.position = new Vector3(0, 1.7f, 10);
			var lamp = new GameObject("Lamp").transform;
			// Door and lamp are at the head's height, so each look is a pure turn about y. The
			// door is straight ahead on +z, and the lamp 45 degrees to the right.
			lamp.position = new Vector3(5, 1.7f, 5);
			var look = bob.AddComponent<HeadLookAtMovement>();
			look.animationComponentOfEntityWithHeadAttached = bob.GetComponent<Animation>();
			look.head = head;
			look.character = bob.transform;
			look.objectToLookAt = door;
			var setter = bob.AddComponent<HeadLookSetter>();
			setter.HeadLookComponent = look;
			setter.target = lamp;
			// With resetOnDisable, disabling the setter hands the head back its old target, the
			// door.
			setter.resetOnDisable = true;
			bob.SetActive(true);
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.PlayAnimationIdle, 12));

			StartGame(10);
			Assert.True(Vector3.Angle(head.forward, lamp.position - head.position) < 1f, "looks at the setter's target");
			setter.enabled = false;
			RunFrames(10);
			Assert.True(Vector3.Angle(head.forward, door.position - head.position) < 1f, "the setter, disabled, gives the old target back");

			look.objectToLookAt = lamp;
			RunFrames(10);
			look.enabled = false;
			// Stands in for the idle clip, which would set the head's pose every frame.
			head.localRotation = Quaternion.Euler(0, 10, 0); // the idle's pose, as the animation sets the head each frame
			RunFrames(1);
			// After one frame the component is expected to be enabled again and still more than 20
			// degrees from the idle pose, since it blends back rather than snapping.
			Assert.True(look.enabled && Quaternion.Angle(head.localRotation, Quaternion.Euler(0, 10, 0)) > 20f, "disabled, it turns back from the lamp to the idle's pose step by step");
		}
	}
}
