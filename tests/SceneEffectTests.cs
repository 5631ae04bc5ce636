/*
 * Builds each scene effect on fresh GameObjects, runs the game for a set number of frames, and
 * checks transforms, lights, material properties and enabled flags against values worked out from
 * the effect's settings and the time that has passed. Each frame lasts 1/30 s, so StartGame(n) and
 * RunFrames(n) stand for n/30 s of game time, and the expected numbers are written from that.
 * Effects that change over time are read on both sides of a point where their state changes. Near
 * compares within a tolerance, Float reads a material property, and SetIntLater drives the effects
 * that watch a variable with two values one second apart.
 */
using System.Collections.Generic;
using System.IO;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;

namespace Zallelia.Mynos.Tests
{
	/// <summary>
	/// The scene effect components, each on objects built as a scene holds them, run by the game's frames (1/30 s).
	/// </summary>
	public class SceneEffectTests : GameRunTestCase
	{
		/// <summary>
		/// Passes when the distance between the two vectors is at most tolerance, and reports both
		/// values on failure.
		/// </summary>
		private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
		{
			Assert.True((expected - actual).magnitude <= tolerance, string.Format("expected {0}, got {1}", expected, actual));
		}

		/// <summary>
		/// A 1x1 texture; only its identity and name matter in these checks.
		/// </summary>
		private static Texture2D Image(string name)
		{
			return new Texture2D(1, 1, TextureFormat.RGB24, false) { name = name };
		}

		/// <summary>
		/// Reads through renderer.material, the renderer's own material instance, not the shared
		/// one.
		/// </summary>
		private static float Float(GameObject g, string property)
		{
			return g.renderer.material.GetFloat(property);
		}

		/// <summary>
		/// Sets variable to first at start and to then after a one-second wait, so checks before
		/// frame 30 see first and later checks see then.
		/// </summary>
		private void SetIntLater(string variable, int first, int then)
		{
			AddTrigger("Values.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetInt, new SetIntActionData(variable, first)),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.SetInt, new SetIntActionData(variable, then)));
		}

		[UnitTest]
		public void TestFlickerLightAndTexture()
		{
			var lamp = new GameObject("Lamp");
			lamp.AddComponent<Light>();
			var flicker = lamp.AddComponent<FlickerLightObservable>();
			// Both the on and the off phase last exactly 0.5 s, which is 15 frames, so the phases
			// are predictable.
			flicker.minSecsOn = flicker.maxSecsOn = flicker.minSecsOff = flicker.maxSecsOff = 0.5f;
			flicker.offIntensity = 0.2f;
			var glow = new GameObject("Glow");
			glow.AddComponent<Light>();
			var lightObserver = glow.AddComponent<FlickerLightObserver>();
			lightObserver.ObjectToReactTo = flicker;
			lightObserver.onIntensity = 3f;
			lightObserver.offIntensity = 0.1f;
			Texture lit = Image("lit"), dark = Image("dark");
			GameObject screen = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var textureObserver = screen.AddComponent<FlickerTextureObserver>();
			textureObserver.imageOne = lit;
			textureObserver.ObjectToReactTo = flicker;
			// The sign has its own flicker and starts with lit as its texture; when off, the
			// texture is swapped for dark.
			GameObject sign = GameObject.CreatePrimitive(PrimitiveType.Plane);
			sign.renderer.sharedMaterial.mainTexture = lit;
			var signFlicker = sign.AddComponent<FlickerTextureObservable>();
			signFlicker.imageOff = dark;
			signFlicker.minSecsOn = signFlicker.maxSecsOn = signFlicker.minSecsOff = signFlicker.maxSecsOff = 0.5f;

			// Two frames in, both flickers are off.
			StartGame(2);
			Near(0.2f, lamp.light.intensity);
			Near(0.1f, glow.light.intensity);
			Assert.False(screen.renderer.enabled, "no second image: hidden while off");
			Assert.Equal(dark, sign.renderer.sharedMaterial.mainTexture);

			// By frame 18, which is 0.6 s and past the 0.5 s off phase, both flickers are on: the
			// lamp at full intensity 1 and the glow at its own on value 3.
			RunFrames(16);
			Near(1f, lamp.light.intensity);
			Near(3f, glow.light.intensity);
			Assert.True(screen.renderer.enabled);
			Assert.Equal(lit, screen.renderer.sharedMaterial.mainTexture);
			Assert.Equal(lit, sign.renderer.sharedMaterial.mainTexture);
		}

		[UnitTest]
		public void TestAnimateAuthorPaper()
		{
			var author = new GameObject("Author");
			var paper = new GameObject("Paper");
			// Only the author gets the component; the paper is scaled through the AuthorPaper
			// reference.
			author.AddComponent<AnimateAuthorPaper>().AuthorPaper = paper;

			StartGame(6);
			// After 6 frames the author is stretched along z, and the paper is squashed in x and
			// stretched in z. Two frames later the author's z has eased back to 1.2.
			Near(1.3f, author.transform.localScale.z);
			Near(0.94f, paper.transform.localScale.x);
			Near(1.06f, paper.transform.localScale.z);

			RunFrames(2);
			Near(1.2f, author.transform.localScale.z);
		}

		[UnitTest]
		public void TestBillboardParticleEmitter()
		{
			var smoke = new GameObject("Smoke");
			var emitter = smoke.AddComponent<ParticleEmitter>();
			// The emitter emits in bursts 2 s apart.
			smoke.AddComponent<BillboardParticleEmitter>().TimeBetweenEmits = 2f;

			// At 40 frames (1.33 s) the first second is past, so emission is off. Thirty frames
			// later (2.33 s) a new emit has begun.
			StartGame(40);
			Assert.False(emitter.emit, "off after a second");
			RunFrames(30);
			Assert.True(emitter.emit, "on again after the time between emits");
		}

		[UnitTest]
		public void TestBlinkingHalo()
		{
			var beacon = new GameObject("Beacon");
			var halo = new GameObject("Halo").AddComponent<Light>();
			var blink = beacon.AddComponent<BlinkingHalo>();
			blink.rotatingObject = beacon;
			blink.lightWithHalo = halo;
			// The halo depends on the beacon's y rotation. At 100 degrees it is at full intensity
			// 1 with range 20; at 75 degrees it drops to 0.2 with range 2.5.
			beacon.transform.localRotation = Quaternion.Euler(0, 100, 0);

			StartGame(1);
			Near(1f, halo.intensity);
			Near(20f, halo.range, 0.01f);

			beacon.transform.localRotation = Quaternion.Euler(0, 75, 0);
			RunFrames(1);
			Near(0.2f, halo.intensity);
			Near(2.5f, halo.range, 0.01f);
		}

		[UnitTest]
		public void TestRotateCharacter()
		{
			var hero = new GameObject("Hero");
			var turn = new GameObject("Turner").AddComponent<CED_rotateChar>();
			turn.characterToRotate = hero;
			// The expected values fit 60 degrees per second: 30 degrees after 15 frames (0.5 s),
			// so 90 is reached at 45 frames. By frame 55 it has stopped and turned itself off.
			turn.targetRotation = new Vector3(0, 90, 0);

			StartGame(15);
			Near(30f, hero.transform.eulerAngles.y, 0.01f);
			RunFrames(40);
			Near(90f, hero.transform.eulerAngles.y, 0.01f);
			Assert.False(turn.enabled, "done at the target");
		}

		[UnitTest]
		public void TestFilmShaderFollowsAlcatrazMode()
		{
			var adder = new GameObject("Film").AddComponent<FilmShaderAdder>();
			adder.SepiaValue = 0.7f;
			// SetUserSettings writes this file, so the file is deleted in finally even when an
			// assertion fails, which keeps later tests on the defaults.
			string userFile = Path.Combine(Application.persistentDataPath, "Settings/UserSettings.myn");
			try
			{
				StartGame(2);
				// Alcatraz mode is off at start, so the main camera has no film effect.
				Assert.Null(Camera.main.GetComponent<OldFilm_Add>());

				var settings = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
				var user = new MynosGameSettings();
				user.SetAlcatrazMode(true);
				settings.SetUserSettings("User", user);
				RunFrames(1);
				// Turning the mode on adds the effect with the adder's sepia value of 0.7.
				Near(0.7f, Camera.main.GetComponent<OldFilm_Add>().SepiaValue);

				// The mode is changed on the same object without another SetUserSettings call, and
				// the effect is still expected to go away.
				user.SetAlcatrazMode(false);
				RunFrames(1);
				Assert.Null(Camera.main.GetComponent<OldFilm_Add>());
			}
			finally
			{
				File.Delete(userFile);
			}
		}

		[UnitTest]
		public void TestGasPipeFadeFollowsVariable()
		{
			GameObject pipe = GameObject.CreatePrimitive(PrimitiveType.Cube);
			var fade = new GameObject("Gas").AddComponent<GasPipeFadeSplatter>();
			fade.GasPipe = new List<GameObject> { pipe };
			fade.VariableToWatch = "gas";
			// The expected values fit (1 - value/max)^fadePow: (1 - 5/10)^2 = 0.25 at frame 5, and
			// 0 once the variable reaches 10 after the one-second wait.
			fade.VariableMax = 10;
			fade.fadePow = 2;
			SetIntLater("gas", 5, 10);

			StartGame(5);
			Near(0.25f, Float(pipe, "_MainTranspFade"));
			RunFrames(40);
			Near(0f, Float(pipe, "_MainTranspFade"));
		}

		[UnitTest]
		public void TestPulseIntensity()
		{
			var lamp = new GameObject("Pulse");
			// Only the component is added; the test reads a light on the same object and expects
			// intensity 0.6 after 31 frames.
			lamp.AddComponent<PulseIntensity>();

			StartGame(31);
			Near(0.6f, lamp.light.intensity);
		}

		[UnitTest]
		public void TestRandomEmitter()
		{
			var sparks = new GameObject("Sparks");
			var random = sparks.AddComponent<RandomEmitter>();
			random._firstConstant = 2f;
			// Rates are expected within [2, 3], with a different rate on each of two consecutive
			// frames.
			random._secountConstant = 3f;

			StartGame(1);
			float first = random.particleSystem.emissionRate;
			RunFrames(1);
			float second = random.particleSystem.emissionRate;
			Assert.True(first >= 2f && first <= 3f && second >= 2f && second <= 3f, "between the constants");
			Assert.True(first != second, "a new rate each frame");
		}

		[UnitTest]
		public void TestTranslateAndRotateObject()
		{
			var slider = new GameObject("Slider");
			// The slider starts at x 1 and is expected at 2 after 15 frames (0.5 s) and at 3 at
			// the end. The door reaches 45 and then 90 degrees. After 35 frames both components
			// are done and turned off.
			slider.transform.localPosition = new Vector3(1, 0, 0);
			var move = slider.AddComponent<TranslateObject>();
			move._translateX = true;
			move._translationMultiplyer = 2f;
			var door = new GameObject("Door");
			var turn = door.AddComponent<RotateObject>();
			turn._rotateY = true;
			turn._rotationMultiplyer = 90f;

			StartGame(15);
			Near(2f, slider.transform.localPosition.x, 0.01f);
			Near(45f, door.transform.localEulerAngles.y, 0.1f);

			RunFrames(20);
			Near(3f, slider.transform.localPosition.x);
			Near(90f, door.transform.localEulerAngles.y, 0.01f);
			Assert.False(move.enabled || turn.enabled, "done after their duration");
		}

		[UnitTest]
		public void TestTranslateTentacleFollowsItsKeys()
		{
			var middle = new GameObject("Middle");
			middle.transform.position = new Vector3(1, 1, 0);
			var end = new GameObject("End");
			end.transform.position = new Vector3(2, 2, 0);
			var tentacle = new GameObject("Tip").AddComponent<TranslateTentacle>();
			// The tip starts at (0, 3, 0) and moves on x only. It heads toward the keys' x at the
			// key times: the middle key at 1 s and the end key at 2 s.
			tentacle.transform.position = new Vector3(0, 3, 0);
			tentacle._translateX = true;
			tentacle._duration = 2f;
			tentacle._keys = new[] { middle.transform, end.transform };
			tentacle._keyTime = new[] { 1f, 2f };
			// one more key time than keys, moving up only
			var rising = new GameObject("Rising Tip").AddComponent<TranslateTentacle>();
			rising._translateY = true;
			rising._duration = 2f;
			rising._keys = tentacle._keys;
			rising._keyTime = new[] { 1f, 2f, 3f };
			// a time for the middle key only
			var timed = new GameObject("Timed Tip").AddComponent<TranslateTentacle>();
			timed._translateX = true;
			timed._duration = 2f;
			timed._keys = tentacle._keys;
			timed._keyTime = new[] { 1f };

			// After 30 frames (1 s), each tip is at the middle key's coordinate on its own axis,
			// and the first tip's y is still 3.
			StartGame(30);
			Near(1f, tentacle.transform.position.x, 0.01f);
			Near(3f, tentacle.transform.position.y);
			Near(1f, rising.transform.position.y, 0.01f);
			Near(1f, timed.transform.position.x, 0.01f);

			// The end key moves after the start. By frame 61, just over 2 s, the tips are expected
			// at its new coordinate 4, so the keys are followed as they move rather than fixed at
			// start.
			end.transform.position = new Vector3(4, 4, 0);
			RunFrames(31);
			Near(4f, tentacle.transform.position.x);
			Near(4f, rising.transform.position.y);
			Assert.False(tentacle.enabled);
		}

		[UnitTest]
		public void TestActivateDepthOfField()
		{
			// The ActivateDoF on the main camera has a shader. The one on the other object has
			// none and is expected to turn itself off.
			var dof = Camera.main.gameObject.AddComponent<ActivateDoF>();
			dof.shader = Shader.Find("Hidden/DepthOfField");
			dof.depthFocus = 0.4f;
			var unsupported = new GameObject("Other Camera").AddComponent<ActivateDoF>();

			StartGame(2);
			Assert.Equal(DepthTextureMode.Depth, Camera.main.depthTextureMode);
			Assert.False(unsupported.enabled, "no shader: off");
			// Reads the non-public material property of ImageEffectBase through reflection. Its
			// _DepthFocus is the 0.4 set above, and _DepthFocusRange is expected at 0.1.
			var material = (Material)typeof(ImageEffectBase).GetProperty("material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dof);
			Near(0.4f, material.GetFloat("_DepthFocus"));
			Near(0.1f, material.GetFloat("_DepthFocusRange"));
		}

		[UnitTest]
		public void TestAutoDestructShuriken()
		{
			var burst = new GameObject("Burst");
			// Emission is turned off on burst. After two frames its GameObject is expected to be
			// destroyed, while fire, which still emits, remains.
			burst.AddComponent<CFX_AutoDestructShuriken>().particleSystem.enableEmission = false;
			var fire = new GameObject("Fire");
			fire.AddComponent<CFX_AutoDestructShuriken>();

			StartGame(2);
			Assert.Null(burst);
			Assert.NotNull(fire);
		}

		[UnitTest]
		public void TestIncreaseProjectorLight()
		{
			var projector = new GameObject("Projector");
			projector.AddComponent<Light>();
			GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var increase = projector.AddComponent<IncreaseProjectorLight>();
			increase.LightPlane = plane;

			// At 10 frames the light is at 0.5 and the plane's transparency at 0.7. After 110
			// frames the plane is clear within 0.011, the component has stopped, and the light is
			// near 1.94.
			StartGame(10);
			Near(0.5f, projector.light.intensity);
			Near(0.7f, Float(plane, "_MasterTransparency"));
			RunFrames(100);
			Near(0f, Float(plane, "_MasterTransparency"), 0.011f);
			Assert.False(increase.enabled, "done when the plane is clear");
			Near(1.94f, projector.light.intensity, 0.021f);
		}

		[UnitTest]
		public void TestNoIngameRotationProp()
		{
			var prop = new GameObject("Prop");
			// The prop's scale of 2 is reset to 1, and its child is rescaled to keep its world
			// size: 3 x 2 = 6.
			prop.transform.localScale = new Vector3(2, 2, 2);
			var sprite = new GameObject("Sprite");
			sprite.transform.parent = prop.transform;
			sprite.transform.localScale = new Vector3(3, 3, 3);
			prop.AddComponent<NoIngameRotationProp>();

			StartGame(1);
			Near(Vector3.one, prop.transform.localScale);
			Near(new Vector3(6, 6, 6), sprite.transform.lossyScale);

			// After the prop turns 90 degrees, the child still faces world forward.
			prop.transform.Rotate(0, 90, 0);
			RunFrames(1);
			Near(Vector3.forward, sprite.transform.forward);
		}

		[UnitTest]
		public void TestShadowPlaneFollow()
		{
			var hero = new GameObject("Hero");
			var shadow = new GameObject("Shadow");
			// Only x and z follow the hero: (3, 2, 4) gives (3, 0.1, 4), so the shadow keeps its
			// own height.
			shadow.transform.position = new Vector3(0, 0.1f, 0);
			shadow.AddComponent<ShadowPlaneFollow>().ObjectToFollow = hero.transform;
			hero.transform.position = new Vector3(3, 2, 4);

			StartGame(1);
			Near(new Vector3(3, 0.1f, 4), shadow.transform.position);
		}

		[UnitTest]
		public void TestTextureMovement()
		{
			GameObject water = GameObject.CreatePrimitive(PrimitiveType.Plane);
			Material material = water.renderer.sharedMaterial;
			// The offset starts at (0.1, 0). After 30 frames (1 s), x is 0.1 + 0.3 = 0.4 and y is
			// 0.5. Destroying the component puts the offset back to its start.
			material.mainTextureOffset = new Vector2(0.1f, 0);
			var movement = water.AddComponent<TextureMovement>();
			movement.textureMaterial = material;
			movement.offsetSpeed = new Vector2(0.3f, 0.6f);
			movement.offsetClamp = new Vector2(0, 0.25f);

			StartGame(30);
			Near(0.4f, material.mainTextureOffset.x);
			Near(0.5f, material.mainTextureOffset.y);

			Object.Destroy(movement);
			RunFrames(1);
			Near(0.1f, material.mainTextureOffset.x);
			Near(0f, material.mainTextureOffset.y);
		}

		[UnitTest]
		public void TestTransparentFade()
		{
			GameObject image = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var fade = image.AddComponent<TransparentFade>();
			// Both planes blend over one second. After 8 frames each is expected at 0.8 x
			// sqrt(7/30), seven frames' time over the blend; after 38 frames the image rests at
			// 0.8.
			fade.blendTimeInSec = 1f;
			GameObject mist = GameObject.CreatePrimitive(PrimitiveType.Plane);
			mist.AddComponent<TransparentFade>().blendTimeInSec = 1f;

			StartGame(8);
			Near(0.8f * Mathf.Sqrt(7f / 30f), Float(image, "_MasterTransparency"));
			Near(0.8f * Mathf.Sqrt(7f / 30f), Float(mist, "_MasterTransparency"));
			RunFrames(30);
			Near(0.8f, Float(image, "_MasterTransparency"));
		}

		[UnitTest]
		public void TestUpdateVolumeFollowsItsSlider()
		{
			StartGame(1);
			// The slider is made after the game has started, and SoundSystem's music volume is
			// expected to match its value within two frames.
			GuiSlider slider = new GameObject("MusicVolumeSlider").AddComponent<GuiSlider>();
			slider.gameObject.AddComponent<UpdateVolume>().volumenAction = "SetMusicVolume";
			slider.sliderValue = 0.25f;
			RunFrames(2);
			Assert.Equal(0.25f, Game.GetComponent<SoundSystem>().MusicVolume);
		}

		[UnitTest]
		public void TestWaterWavingGlidesBackWhenDisabled()
		{
			var boat = new GameObject("Boat");
			boat.transform.position = new Vector3(3, 1, 0);
			var waving = new GameObject("Water").AddComponent<WaterWaving>();
			// The boat starts at y 1 and is expected to wave within 0.34 of that height.
			waving.wavingObject = boat;

			StartGame(20);
			float height = boat.transform.position.y;
			Assert.True(height != 1f && Mathf.Abs(height - 1f) <= 0.34f, "waves within the amplitudes: " + height);

			// Turning the component off is expected to be undone at once so the boat can glide
			// back. After 90 frames it is off and the boat is at y 1.
			waving.enabled = false;
			Assert.True(waving.enabled, "stays on to glide back");
			RunFrames(90);
			Assert.False(waving.enabled);
			Near(1f, boat.transform.position.y, 0.01f);
		}

		[UnitTest]
		public void TestEmitterSwitch()
		{
			var jet = new GameObject("Jet");
			var emitterSwitch = jet.AddComponent<EmitterSwitch>();
			// Setting both constants to 0.5 makes the switch time exactly 0.5 s: emission is still
			// on at 14 frames (0.47 s) and off at 18 (0.6 s).
			emitterSwitch._firstConstant = emitterSwitch._secountConstant = 0.5f;

			StartGame(14);
			Assert.True(emitterSwitch.particleSystem.enableEmission);
			RunFrames(4);
			Assert.False(emitterSwitch.particleSystem.enableEmission, "switched after half a second");
		}

		[UnitTest]
		public void TestParticleForceField()
		{
			var cloud = new GameObject("Cloud");
			var particles = cloud.AddComponent<ParticleSystem>();
			// One particle at (2, 0, 0), with the field's core on a new object at the origin.
			particles.SetParticles(new[] { new ParticleSystem.Particle { position = new Vector3(2, 0, 0) } }, 1);
			var field = cloud.AddComponent<ParticleForceField>();
			field._fieldLocation = new GameObject("Core").transform;
			// With no turbulence the velocity is fully determined, which allows the exact check
			// below.
			field._turbulenceStrength = 0f;

			StartGame(1);
			var buffer = new ParticleSystem.Particle[1];
			particles.GetParticles(buffer);
			// gravity 5 over the distance 2 toward the core, the vortex 1 around its up axis, less the drag 0.05 a second
			Near(new Vector3(-2.5f / 30f, 0, -1f / 30f) * Mathf.Pow(0.95f, 1f / 30f), buffer[0].velocity);
		}

		[UnitTest]
		public void TestHitAndHealthEffect()
		{
			GameObject view = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var hit = view.AddComponent<HitEffect>();
			// The hit fades over 0.5 s. After 4 frames the blur is 0.1 x (4/30) / 0.5, and by
			// frame 26 the hit component has turned itself off.
			hit.fadeTime = 0.5f;
			var health = view.AddComponent<HealthEffect>();
			health.healthVariable = "hp";
			health.maxFadeTime = 2f;
			SetIntLater("hp", 5, 10);

			StartGame(4);
			Near(0.1f * (4f / 30f) / 0.5f, Float(view, "radial_blur"));
			RunFrames(22);
			Assert.False(hit.enabled, "the hit is over");
			// half the health: half the blur, rising over half of half the fade time
			Near(0.05f * (11f / 30f), Float(view, "radial_blur"), 0.002f);
			RunFrames(20);
			// With hp at 10 after the wait, the blur is 0 and the brightness 1 by frame 46.
			Near(0f, Float(view, "radial_blur"));
			Near(1f, Float(view, "radial_bright"));
		}

		[UnitTest]
		public void TestHiFiArmMovement()
		{
			var arm = new GameObject("Arm");
			arm.AddComponent<HiFiArmMovement>().MovementDistance = 0.01f;

			StartGame(1);
			float lowest = 1f, highest = -1f;
			// Tracks the lowest and highest local y over 60 frames (2 s): the arm is expected to
			// move between 0 and twice MovementDistance.
			for (int i = 0; i < 60; i++)
			{
				RunFrames(1);
				lowest = Mathf.Min(lowest, arm.transform.localPosition.y);
				highest = Mathf.Max(highest, arm.transform.localPosition.y);
			}
			Near(0f, lowest);
			Near(0.02f, highest);
		}

		[UnitTest]
		public void TestJoePainFadeFollowsVariable()
		{
			GameObject joe = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var pain = new GameObject("Pain").AddComponent<JoePainFade>();
			pain.joeMaterials = new List<GameObject> { joe };
			pain.JoeFine = Image("fine");
			pain.JoeHurt1 = Image("hurt1");
			pain.JoeHurt2 = Image("hurt2");
			pain.VarName = "pain";
			// At pain 5, fine fades into hurt1 at 0.5. At 15 the pair moves on to hurt1 and hurt2,
			// again at 0.5.
			SetIntLater("pain", 5, 15);

			StartGame(5);
			Assert.Equal(pain.JoeFine, joe.renderer.material.GetTexture("_MainTex"));
			Assert.Equal(pain.JoeHurt1, joe.renderer.material.GetTexture("_SecondTex"));
			Near(0.5f, Float(joe, "_MainTranspFade"));

			RunFrames(40);
			Assert.Equal(pain.JoeHurt1, joe.renderer.material.GetTexture("_MainTex"));
			Assert.Equal(pain.JoeHurt2, joe.renderer.material.GetTexture("_SecondTex"));
			Near(0.5f, Float(joe, "_MainTranspFade"));
		}

		[UnitTest]
		public void TestPurseRotationAndBack()
		{
			var purse = new GameObject("Purse");
			var take = purse.AddComponent<PurseRotation>();
			var back = purse.AddComponent<PurseRotationBack>();
			// The return stays off until the first motion ends. Each motion runs 25 frames, ends
			// at the exact pose checked, and then turns itself off.
			back.enabled = false;

			StartGame(25);
			Near(new Vector3(0.1917474f, 0.1258491f, 1.033437f), purse.transform.localPosition);
			Near(new Vector3(16.58327f, 147.7705f, 28.13581f), purse.transform.localEulerAngles, 0.01f);
			Assert.False(take.enabled);

			back.enabled = true;
			RunFrames(25);
			Near(new Vector3(-0.1265946f, 0.09011897f, 0.01471751f), purse.transform.localPosition);
			Near(new Vector3(5.273211f, 4.703967f, 10.16532f), purse.transform.localEulerAngles, 0.01f);
			Assert.False(back.enabled);
		}

		[UnitTest]
		public void TestRotatingObject()
		{
			var fan = new GameObject("Fan");
			var spin = new GameObject("Motor").AddComponent<RotatingObject>();
			spin.rotatingObject = fan;
			// 90 degrees per second over 10 frames (1/3 s) gives 30 degrees.
			spin.rotationSpeed = new Vector3(0, 90, 0);

			StartGame(10);
			Near(30f, fan.transform.eulerAngles.y, 0.01f);
		}

		[UnitTest]
		public void TestSetPositionByObject()
		{
			var hero = new GameObject("Hero");
			hero.transform.position = new Vector3(1, 0, 0);
			var hat = new GameObject("Hat");
			hat.transform.position = new Vector3(1, 2, 0);
			// Components added to an inactive GameObject don't run Awake or OnEnable until it is
			// activated, so toFollow is already set when they run. The hat then keeps its (0, 2,
			// 0) offset: the hero at (5, 0, 3) puts it at (5, 2, 3).
			hat.SetActive(false);
			hat.AddComponent<SetPositionByObject>().toFollow = hero;
			hat.SetActive(true);

			StartGame(1);
			hero.transform.position = new Vector3(5, 0, 3);
			RunFrames(1);
			Near(new Vector3(5, 2, 3), hat.transform.position);
		}

		[UnitTest]
		public void TestSetReflectionCam()
		{
			GameObject water = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var eye = new GameObject("Eye").AddComponent<Camera>();
			// The plane lies at y 0. The eye at (0, 3, -4) looks at the origin along (0, -0.6,
			// 0.8), so the mirror is expected at the eye's reflection (0, -3, -4), facing (0, 0.6,
			// 0.8).
			eye.transform.position = new Vector3(0, 3, -4);
			eye.transform.LookAt(Vector3.zero);
			var mirror = new GameObject("Mirror").AddComponent<Camera>();
			var reflection = new GameObject("Reflection").AddComponent<SetReflectionCam>();
			reflection.MainCam = eye;
			reflection.ReflectionCam = mirror;
			reflection.WaterPlane = water;

			StartGame(1);
			Near(new Vector3(0, -3, -4), mirror.transform.position);
			Near(new Vector3(0, 0.6f, 0.8f), mirror.transform.forward);
		}

		[UnitTest]
		public void TestSetRotationAndUpVector()
		{
			var sign = new GameObject("Sign");
			sign.AddComponent<SetRotation>().rotation = new Vector3(0, 30, 0);
			var pole = new GameObject("Pole");
			pole.AddComponent<SetUpVector>();

			StartGame(1);
			// After being tilted, the sign is back at (0, 30, 0), and the pole stands upright with
			// its yaw of 45 kept.
			sign.transform.Rotate(45, 0, 0);
			pole.transform.rotation = Quaternion.Euler(30, 45, 0);
			RunFrames(1);
			Near(new Vector3(0, 30, 0), sign.transform.eulerAngles, 0.01f);
			Near(Vector3.up, pole.transform.up);
			Near(45f, pole.transform.eulerAngles.y, 0.01f);
		}

		[UnitTest]
		public void TestShaderFadeInAndOut()
		{
			GameObject ghost = GameObject.CreatePrimitive(PrimitiveType.Plane);
			var fader = new GameObject("Fader");
			// The fader is inactive while both fades are added, so fadeOut is switched off before
			// its OnEnable or Start can run; activation then starts only fadeIn.
			fader.SetActive(false);
			var fadeIn = fader.AddComponent<ShaderFadeIn>();
			fadeIn.fadeObject = ghost;
			fadeIn.fadeTime = 1f;
			var fadeOut = fader.AddComponent<ShaderFadeOut>();
			fadeOut.fadeObject = ghost;
			fadeOut.fadeTime = 1f;
			fadeOut.enabled = false;
			fader.SetActive(true);

			StartGame(16);
			// Each fade takes one second. The ghost is about halfway (0.5 within 0.04) after 16
			// frames and done by frame 36; the finished fade-out hides the ghost.
			Near(0.5f, Float(ghost, "_MasterTransparency"), 0.04f);
			RunFrames(20);
			Assert.False(fadeIn.enabled);

			fadeOut.enabled = true;
			RunFrames(15);
			Near(0.5f, Float(ghost, "_MasterTransparency"), 0.04f);
			RunFrames(20);
			Assert.False(fadeOut.enabled);
			Assert.False(ghost.activeSelf, "faded out: hidden");
		}

		[UnitTest]
		public void TestTVLightFlickering()
		{
			var tv = new GameObject("TV").AddComponent<Light>();
			var flickering = new GameObject("Screen").AddComponent<TVLightFlickering>();
			flickering.flickeringLight = tv;
			flickering.flickeringSpeed = 0.1f;
			flickering.flickeringRange = 0.2f;
			flickering.pictureChangeTime = 0.5f;
			flickering.pictureChangeRange = 0.2f;
			flickering.pictureFlickeringRange = 0.5f;
			flickering.smoothSpeed = 5f;

			// Over 60 frames the intensity stays between 0.8 and 1.62 and takes more than 30
			// distinct values.
			StartGame(1);
			var seen = new HashSet<float>();
			for (int i = 0; i < 60; i++)
			{
				RunFrames(1);
				seen.Add(tv.intensity);
				Assert.True(tv.intensity >= 0.8f && tv.intensity <= 1.62f, "around the start intensity: " + tv.intensity);
			}
			Assert.True(seen.Count > 30, "flickers");
		}
	}
}
