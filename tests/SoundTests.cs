/*
 * Drives sounds, speech, footsteps, movies and subtitles from trigger files run at the game's
 * start, then checks the results after fixed frame counts. Each test registers its triggers with
 * AddTrigger first. StartGame then runs a number of frames, and RunFrames advances further, so
 * each check is tied to a point on the action timeline. Source looks up a sound by its object
 * name, and a null result is how the tests detect a sound that ended, was stopped or was unloaded.
 * The remaining checks read the log, reserved variables and what the host drew.
 */
using System.IO;
using System.Linq;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Sounds, music, speech, volumes, footsteps, movies and movie subtitles, from the game's start.</summary>
	public class SoundTests : GameRunTestCase
	{
		/// <summary>
		/// Builds the sound data most tests share; position, entity, fade time, volume and Alive
		/// are set afterwards only where a test needs them.
		/// </summary>
		private static SoundActionData Sound(string clip, MynosSoundType type, bool loop)
		{
			return new SoundActionData { ClipName = clip, SoundType = type, Loop = loop };
		}

		private static AudioSource Source(string clip)
		{
			// Sound objects are named "Audioclip: " plus the clip name, so two sounds of one clip
			// cannot be told apart here and only one of them is found.
			GameObject sound = GameObject.Find("Audioclip: " + clip);
			// Returns null when no such object is left, so asserts on a finished, stopped or
			// unloaded sound see null instead of throwing.
			return sound == null ? null : sound.audio;
		}

		[UnitTest]
		public void TestSounds()
		{
			// Entity 4 gets a one-off door sound that fades in over one second; entity 5 gets a
			// looping step that fades in only as far as its own volume of 0.05.
			GameObject radio = Entity("Radio", 4);
			var fading = Sound("door", MynosSoundType.Effect, false);
			fading.EntityId = 4;
			fading.FadeTime = 1f;
			GameObject bell = Entity("Bell", 5);
			var quiet = Sound("generic_step_jane", MynosSoundType.Effect, true);
			quiet.EntityId = 5;
			quiet.FadeTime = 1f;
			quiet.Volume = 0.05f;
			var positioned = Sound("generic_step_jane", MynosSoundType.Effect, false);
			positioned.Position = new Vector3F(1, 2, 3);
			// In seconds: the first four sounds start at 0, the theme fades out from 1.5 to 2.5,
			// door and theme play again at 3, the door stops at 3.5 and all sound assets are
			// unloaded at 4.
			AddTrigger("Sounds.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Play2DSound, Sound("theme", MynosSoundType.Music, true)),
				Action(MynosActionType.FadePlaySoundAtEntity, fading),
				Action(MynosActionType.FadePlaySoundAtEntity, quiet),
				Action(MynosActionType.PlaySoundAtPosition, positioned),
				Action(MynosActionType.Wait, 1.5f),
				Action(MynosActionType.FadeOutSound, new FadeOutSoundData { ClipName = "theme", FadeOutTime = 1f }),
				Action(MynosActionType.Wait, 1.5f),
				Action(MynosActionType.Play2DSound, Sound("door", MynosSoundType.Effect, false)),
				Action(MynosActionType.Play2DSound, Sound("theme", MynosSoundType.Music, true)),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.StopSound, "door"),
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.UnloadSoundAssets));

			// Three frames in, the fade-in has barely begun, so the radio is still under 0.2 while
			// the positioned step sits at (1, 2, 3).
			StartGame(3);
			Assert.True(Source("theme").isPlaying);
			Assert.Equal("door", radio.audio.clip.name);
			Assert.True(radio.audio.volume < 0.2f, "fades in");
			Assert.Equal(new Vector3(1, 2, 3), Source("generic_step_jane").transform.position);
			// Thirty frames make one second at the 30 frames a second the profiling test expects:
			// the fade-in is nearly done, and the short one-shot step has ended and its object is
			// gone.
			RunFrames(27);
			Assert.True(radio.audio.volume > 0.8f);
			Assert.Null(Source("generic_step_jane"));
			// At frame 50 the one-shot door is fading out near its end, the bell has stayed near
			// 0.05, and the theme is early in the fade-out that began at 1.5 s.
			RunFrames(20);
			Assert.True(radio.audio.volume > 0.2f && radio.audio.volume < 0.8f, "fades out at its end");
			Near(0.05f, bell.audio.volume, 0.002f);
			Assert.True(Source("theme").volume > 0.8f && Source("theme").volume < 1f, "fades out");
			// By frame 80 the door has ended, and the theme's fade-out, finished at 2.5 s, has
			// removed its source.
			RunFrames(30);
			Assert.False(radio.audio.isPlaying);
			Assert.Null(Source("theme"));
			// The second Play2DSound pair starts at 3 s, so both play at frame 100.
			RunFrames(20);
			Assert.True(Source("door").isPlaying && Source("theme").isPlaying);
			// The StopSound at 3.5 s ends only the door; the looping theme keeps playing.
			RunFrames(15);
			Assert.Null(Source("door"));
			Assert.True(Source("theme").isPlaying);
			// The unload at 4 s ends the looping theme as well.
			RunFrames(15);
			Assert.Null(Source("theme"));
		}

		[UnitTest]
		public void TestMusicAcrossSceneChange()
		{
			// A looping effect marked Alive and started before the scene change, used to check
			// that it still answers StopSound afterwards.
			var ambience = Sound("door", MynosSoundType.Effect, true);
			ambience.Alive = true;
			AddTrigger("Music.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Play2DSound, Sound("theme", MynosSoundType.Music, true)),
				Action(MynosActionType.Play2DSound, ambience),
				Action(MynosActionType.ChangeScene, "Hall"));

			// The music carries on into Hall but is fading, and 70 frames later its source is
			// gone.
			StartGame(33);
			AssertLogged("Event SceneChanged: Data=Hall");
			Assert.True(Source("theme").isPlaying, "the music goes on into the new scene");
			Assert.True(Source("theme").volume < 0.8f, "fading out");
			RunFrames(70);
			Assert.Null(Source("theme"));
			// An event queued outside any trigger needs frames run before it is handled, hence the
			// two frames.
			Game.EventManager.QueueEvent(MynosActionType.StopSound, "door");
			RunFrames(2);
			Assert.True(Source("door") == null, "a sound kept alive is still the sound system's");
		}

		[UnitTest]
		public void TestSpeech()
		{
			GameObject joe = Entity("Joe", 3);
			var speech = new SpeechActionData { EntityId = 3, SoundName = "welcome", TextMsg = "Welcome." };
			AddTrigger("Speech.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakText, speech),
				Action(MynosActionType.SetBool, new SetBoolActionData("spoken", true)));

			// CurrentVoice holds the id of the speaking entity while its voice plays.
			StartGame(3);
			AssertLogged("Event SpeakTextStarted");
			Assert.Equal("welcome", joe.audio.clip.name);
			Assert.True(joe.audio.isPlaying);
			Assert.Equal(3, Game.VariableSystem.GetIntValue(ReservedVariable.CurrentVoice.ToString()));
			// The SetBool after SpeakText is still pending at frame 43 and has run by frame 58, so
			// SpeakText holds its action list until the voice ends; the stop event then carries
			// the entity id and true.
			RunFrames(40);
			Assert.False(Game.VariableSystem.GetBoolValue("spoken"), "waits for the voice");
			RunFrames(15);
			Assert.True(Game.VariableSystem.GetBoolValue("spoken"));
			AssertLogged("Event SpeakTextStopped: Data=Int: 3, Bool: True");
		}

		[UnitTest]
		public void TestSkippedSpeech()
		{
			Entity("Joe", 3);
			AddTrigger("Speech.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, SoundName = "welcome" }),
				Action(MynosActionType.SetBool, new SetBoolActionData("spoken", true)));
			// This trigger starts when the speech starts, and it skips the running actions half a
			// second in.
			AddTrigger("Skip.xml", MynosEventType.SpeakTextStarted,
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.SkipCurrentActions));

			// By frame 20 the skip has ended the speech early: the SetBool after it has run, the
			// stop event names entity 3, and Joe's audio has stopped.
			StartGame(20);
			Assert.True(Game.VariableSystem.GetBoolValue("spoken"), "the next action comes forward");
			AssertLogged("Event SpeakTextStopped: Data=Int: 3");
			Assert.False(GameObject.Find("Joe").audio.isPlaying);
		}

		[UnitTest]
		public void TestSpeechAtPosition()
		{
			AddTrigger("Speech.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakTextAtPosition, new SpeechActionData { SoundName = "welcome", Position = new Vector2F(10, 10), Volume = 0.5f }));
			AddTrigger("Announce.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SpeakTextAtPosition, new SpeechActionData { SoundName = "hello", Position = new Vector2F(10, 20) }),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.SetBool, new SetBoolActionData("announced", true)));
			// The skip trigger starts together with the other two at the game's start.
			AddTrigger("Skip.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Wait, 0.5f),
				Action(MynosActionType.SkipCurrentActions));

			StartGame(3);
			Assert.True(Source("welcome").isPlaying);
			Assert.Equal(0.5f, Source("welcome").volume);
			// The ids are read while both objects still exist, because the stop events checked
			// later name them and the objects are gone by then.
			int voice = GameObject.Find("Audioclip: welcome").GetComponent<EntityComponent>().Id;
			int announcement = GameObject.Find("Audioclip: hello").GetComponent<EntityComponent>().Id;
			// By frame 20 the announcement has ended with its stop event, while the voice at
			// volume 0.5 plays on until some point before frame 53.
			RunFrames(17);
			Assert.Null(Source("hello"));
			AssertLogged("Event SpeakTextStopped: Data=Int: " + announcement + ", Bool: True");
			Assert.True(Source("welcome").isPlaying, "plays on");
			RunFrames(33);
			Assert.Null(Source("welcome"));
			AssertLogged("Event SpeakTextStopped: Data=Int: " + voice + ", Bool: True");
		}

		[UnitTest]
		public void TestVolumes()
		{
			string userSettings = Path.Combine(Application.persistentDataPath, "Settings/UserSettings.myn");
			Directory.CreateDirectory(Path.GetDirectoryName(userSettings));
			// Written encrypted before the game starts, so the game reads effect and music volumes
			// of 0.5 from this file.
			var settings = new MynosGameSettings { VolumeOverall = 1f, VolumeEffect = 0.5f, VolumeVoice = 1f, VolumeMusic = 0.5f, VolumeVideo = 1f };
			XmlPersistence.WriteXmlToFile(userSettings, settings, true);
			AddTrigger("Volumes.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Play2DSound, Sound("theme", MynosSoundType.Music, true)),
				Action(MynosActionType.SetOverallVolume, 0.5f),
				Action(MynosActionType.Play2DSound, Sound("door", MynosSoundType.Effect, true)),
				Action(MynosActionType.SetMusicVolume, 2f));
			// The finally block deletes the file even if the start throws, so no later test starts
			// with these volumes.
			try
			{
				StartGame(3);
			}
			finally
			{
				File.Delete(userSettings);
			}

			// Worked through: the door is overall 0.5 times effect 0.5, giving 0.25. The music
			// volume of 2 ends up as 1, so the theme, first 1 times 0.5, is 0.5 times 1, giving
			// 0.5. This shows that sounds already playing follow later volume changes.
			Assert.Equal(0.5f, Source("theme").volume);
			Assert.Equal(0.25f, Source("door").volume);
			Assert.Equal(1f, Game.GetComponent<SoundSystem>().MusicVolume);
		}

		[UnitTest]
		public void TestFootsteps()
		{
			GameObject jane = Entity("Jane", 2);
			// The NavMeshAgent gives the MoveTo below something to walk Jane with.
			jane.AddComponent<NavMeshAgent>();
			var foot = new GameObject("LeftFoot");
			foot.transform.parent = jane.transform;
			// Unity reports trigger contacts only when one of the two colliders has a Rigidbody,
			// and the floor has none, so the foot carries it.
			foot.AddComponent<BoxCollider>().isTrigger = true;
			foot.AddComponent<Rigidbody>();
			foot.AddComponent<FootstepSoundComponent>().FootstepSound = new AudioClip { name = "door" };
			var floor = new GameObject("Floor");
			floor.AddComponent<BoxCollider>();
			// The floor starts five units down so the foot touches nothing during the walk.
			floor.transform.position = new Vector3(0, -5, 0);
			AddTrigger("Walk.xml", MynosEventType.GameStarted,
				Action(MynosActionType.MoveTo, new IntVector3FData(2, new Vector3F(0, 0, 3))));

			StartGame(2);
			// The footstep system is added only after the start; three frames later Jane has a
			// child FootstepSoundSource playing the looping walking clip.
			Game.AddMynosSystem<FootstepSoundSystem>();
			RunFrames(3);
			AudioSource steps = jane.transform.Find("FootstepSoundSource").audio;
			Assert.Equal("generic_step_jane", steps.clip.name);
			Assert.True(steps.isPlaying && steps.loop, "loops");
			RunFrames(30);
			Assert.False(steps.isPlaying, "stops at the destination");
			// Moving the floor to the destination puts it inside the foot's trigger, and the
			// foot's clip then plays on Jane's own audio source, not on the walking loop's child.
			floor.transform.position = new Vector3(0, 0, 3);
			RunFrames(2);
			Assert.Equal("door", jane.audio.clip.name);
			Assert.True(jane.audio.isPlaying, "a step");
		}

		[UnitTest]
		public void TestMovies()
		{
			GameObject screen = Entity("Screen", 6);
			// The renderer and material give the entity movie a texture slot, which is read back
			// further down.
			screen.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			// Both movies start at 0; at 1 s the full-screen intro and entity 6's movie are
			// paused; at 2 s PauseMovie comes again and entity 6's movie is stopped.
			AddTrigger("Movies.xml", MynosEventType.GameStarted,
				Action(MynosActionType.PlayMovie, "intro"),
				Action(MynosActionType.PlayMovieAtEntity, new SetIntActionData("tv", 6)),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.PauseMovie),
				Action(MynosActionType.PauseMovieAtEntity, new IntBoolData(6, true)),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.PauseMovie),
				Action(MynosActionType.StopMovieAtEntity, 6));

			// At frame 40 both movies have started and none has stopped, the full-screen one is
			// drawn wider than the screen, and TriggeringMovieName holds tv.
			StartGame(40);
			Assert.Equal(2, Count("Event MovieStarted"));
			Assert.Equal(0, Count("Event MovieStopped"));
			Assert.True(EngineHost.Drawn.Any(d => d.Texture is MovieTexture && d.Rect.width > Screen.width), string.Join(",", EngineHost.Drawn));
			Assert.Equal("tv", Game.VariableSystem.GetStringValue(ReservedVariable.TriggeringMovieName.ToString()));
			// Entity 6's stop at 2 s is the first stop, and it sets TriggeringMovieEntity to 6.
			RunFrames(23);
			Assert.Equal(1, Count("Event MovieStopped"));
			Assert.Equal(6, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringMovieEntity.ToString()));
			// Held back by its one-second pause, the intro has not ended at frame 108 but has by
			// frame 128. Its stop sets TriggeringMovieEntity to -1, and because subtitles were
			// never turned on, no ShowText was logged.
			RunFrames(45);
			Assert.True(Count("Event MovieStopped") == 1, "the pause held the movie back");
			RunFrames(20);
			Assert.Equal(2, Count("Event MovieStopped"));
			Assert.False(Log().Contains("Action ShowText"), "subtitles are off");
			Assert.Equal(-1, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringMovieEntity.ToString()));

			// Play, pause and play are queued together; the third stop within 155 frames shows the
			// movie runs to its end once this pause is over.
			Game.EventManager.QueueEvent(MynosActionType.PlayMovieAtEntity, new SetIntActionData("tv", 6));
			Game.EventManager.QueueEvent(MynosActionType.PauseMovieAtEntity, new IntBoolData(6, true));
			Game.EventManager.QueueEvent(MynosActionType.PlayMovieAtEntity, new SetIntActionData("tv", 6));
			RunFrames(155);
			Assert.True(Count("Event MovieStopped") == 3, "a movie played again after its pause ends");
			// The texture is taken before the next play so that its state can be checked after the
			// scene change queued between play and stop.
			var tv = (MovieTexture)screen.renderer.material.mainTexture;
			Game.EventManager.QueueEvent(MynosActionType.PlayMovieAtEntity, new SetIntActionData("tv", 6));
			Game.EventManager.QueueEvent(MynosActionType.ChangeScene, "Hall");
			Game.EventManager.QueueEvent(MynosActionType.StopMovieAtEntity, 6);
			RunFrames(2);
			Assert.False(tv.isPlaying, "stopped while the scene changes");
		}

		[UnitTest]
		public void TestMovieSoundInStepAndAtVideoVolume()
		{
			var movie = new GameObject("MovieSound");
			AudioSource playing = movie.AddComponent<AudioSource>();
			AudioSource second = new GameObject("SecondSound").AddComponent<AudioSource>();
			// Both sources share one 10-second clip. Second starts before the game and playing
			// only after it, so their times start apart, and VideoSync has to bring second to
			// playing's time.
			playing.clip = second.clip = new AudioClip { length = 10f };
			var sync = movie.AddComponent<VideoSync>();
			sync.playingSource = playing;
			sync.toSetSource = second;
			movie.AddComponent<SetSoundVolume>().audioSource = playing;
			AddTrigger("Volume.xml", MynosEventType.GameStarted, Action(MynosActionType.SetVideoVolume, 0.3f));

			second.Play();
			StartGame(20);
			playing.Play();
			RunFrames(3);

			// SetSoundVolume applies the video volume of 0.3 set by the trigger, and the two times
			// must agree within 0.05 s.
			Assert.Equal(0.3f, playing.volume);
			Assert.True(playing.isPlaying && second.isPlaying);
			Assert.True(Mathf.Abs(second.time - playing.time) < 0.05f, second.time + " " + playing.time);
		}

		[UnitTest]
		public void TestMovieSubtitles()
		{
			// Subtitles are switched on before the movie starts, and the movie is paused from 1 s
			// to 2 s.
			AddTrigger("Movie.xml", MynosEventType.GameStarted,
				Action(MynosActionType.DisplaySubtitles, true),
				Action(MynosActionType.PlayMovie, "intro"),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.PauseMovie),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.PauseMovie));

			StartGame(3);
			// The first subtitle is shown as soon as the movie starts.
			AssertLogged("Action ShowText: Data=Position: (960, 1000), duration: 2, id: 0, textid: 1, text: Welcome to Mynos.");
			// At frame 93 the second subtitle is still missing, because the pause pushed it back
			// by a second; by frame 113 it has been logged and drawn.
			RunFrames(90);
			Assert.False(Log().Contains("text: Press any key"), "the pause holds the subtitles back");
			RunFrames(20);
			AssertLogged("duration: 1.5, id: 0, textid: 2, text: Press any key");
			Assert.True(EngineHost.Drawn.Any(d => d.Text == "Press any key"), string.Join(",", EngineHost.Drawn));
		}

		[UnitTest]
		public void TestPausedSounds()
		{
			AddTrigger("Pause.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Play2DSound, Sound("theme", MynosSoundType.Music, false)),
				Action(MynosActionType.Play2DSound, Sound("door", MynosSoundType.Effect, true)),
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.StopSound, "door"),
				Action(MynosActionType.Wait, 0.3f),
				Action(MynosActionType.PauseGame, true));

			// By frame 30 the game was paused at 0.5 s: the theme is paused, not stopped, and the
			// door was stopped at 0.2 s.
			StartGame(30);
			Assert.False(Source("theme").isPlaying);
			float time = Source("theme").time;
			Game.EventManager.QueueEvent(MynosActionType.PauseGame, false);
			RunFrames(2);
			Assert.True(Source("theme").isPlaying);
			// After unpausing, the theme resumes within 0.1 s of where it paused instead of
			// restarting, and the loop stopped earlier is not brought back.
			Assert.True(Source("theme").time > time && Source("theme").time < time + 0.1f, "goes on where it was");
			Assert.True(Source("door") == null, "a loop stopped before the pause stays stopped");
		}

		[UnitTest]
		public void TestMissingClipAndVoice()
		{
			Entity("Joe", 3);
			// One missing clip, one voiceless speech with text, and one speech for entity 9, for
			// which no entity was created.
			AddTrigger("Missing.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Play2DSound, Sound("missing", MynosSoundType.Effect, false)),
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 3, SoundName = "missing", TextMsg = "Hi." }),
				Action(MynosActionType.SetBool, new SetBoolActionData("spoken", true)),
				Action(MynosActionType.SpeakText, new SpeechActionData { EntityId = 9, SoundName = "welcome", TextMsg = "Hi." }));

			StartGame(3);
			// A missing clip logs only a warning and leaves no sound object behind.
			AssertLogged("WARN  Resource \"missing\" cannot be found.");
			Assert.Null(Source("missing"));
			// The voiceless speech ends between frames 58 and 68 and holds the SetBool until then;
			// the speech for entity 9 still ends with a stop event naming 9.
			RunFrames(55);
			Assert.False(Log().Contains("SpeakTextStopped"));
			RunFrames(10);
			AssertLogged("Event SpeakTextStopped: Data=Int: 3, Bool: True");
			Assert.True(Game.VariableSystem.GetBoolValue("spoken"), "a speech without its voice lasts as long as its text");
			RunFrames(50);
			AssertLogged("Event SpeakTextStopped: Data=Int: 9, Bool: True");
		}

		[UnitTest]
		public void TestFirstVisitSoundAndTextStay()
		{
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.ChangeScene, "Hall"));
			// Runs on the first entry into Hall: the looping door sound plays, text 1 shows for 3
			// s, and the door stops 2 s in.
			AddTrigger("Hall/Enter.xml", MynosEventType.EnteredSceneFirstTime,
				Action(MynosActionType.Play2DSound, Sound("door", MynosSoundType.Effect, true)),
				Action(MynosActionType.ShowText, new TextActionData { TextId = 1, Position = new Vector2F(960, 100), Duration = 3f }),
				Action(MynosActionType.Wait, 2f),
				Action(MynosActionType.StopSound, "door"));
			AddSceneList("Hall", "Hall");

			StartGame(40);
			Assert.True(Source("door").isPlaying);
			Assert.True(EngineHost.Drawn.Any(d => d.Text == "Welcome to Mynos."), "the first visit's text stays");
			RunFrames(40);
			// The StopSound from the scene's trigger reaches the sound that the same trigger
			// started.
			Assert.True(Source("door") == null, "the first visit's sound is the sound system's");
		}
	}
}
