/*
 * Attaches a Light to a registered entity and checks that a queued SetLight event, once processed,
 * copies the colour channels and the intensity onto it.
 */
using System;
using SharpUnit;
using UnityEngine;

using Zallelia.Mynos.EventData;

namespace Zallelia.Mynos.Tests
{
	public class LightSystemTest : MynosTestCase
	{
		private GameObject testLight;
		private int entityId = 33;
		
		public LightSystemTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			
			// The entity is created after base.SetUp, so FindComponents is called to register it;
			// the Light component is added only after that registration.
			testLight = new GameObject("Entity");
			var entity = testLight.AddComponent<EntityComponent>();
			entity.Id = entityId;
			
			Game.EntitySystem.FindComponents();
			
			testLight.AddComponent<Light>();	
		}
		
		public override void TearDown()
		{
			base.TearDown();
			UnityEngine.Object.DestroyImmediate(testLight);
		}
		
		[UnitTest]
		public void TestChangeLightColor()
		{
			// Unity's Color takes floats and does not clamp them, so the channels stay 22, 33, 44
			// and 55, and Convert.ToInt32 turns them back into those integers for LightData.
			var testColor = new Color(22, 33, 44, 55);
			var lightData = new LightData() {
				ColorR = Convert.ToInt32(testColor.r),
				ColorG = Convert.ToInt32(testColor.g),
				ColorB = Convert.ToInt32(testColor.b),
				ColorA = Convert.ToInt32(testColor.a),
				Intensity = 3,
				EntityId = entityId
			};

			Game.EventManager.QueueEvent(MynosActionType.SetLight, lightData);
			Game.EventManager.ProcessEvents();

			var light = testLight.GetComponent<Light>();
			
			// Compared against the unclamped test colour, so the event is expected to apply the
			// integer values as they are, without scaling them into 0..1.
			Assert.Equal(testColor.r, light.color.r);
			Assert.Equal(testColor.g, light.color.g);
			Assert.Equal(testColor.b, light.color.b);
			Assert.Equal(testColor.a, light.color.a);
		}

		[UnitTest]
		public void TestChangeLightBrightness()
		{
			var lightData = new LightData() {
				ColorR = 22,
				ColorG = 33,
				ColorB = 44,
				ColorA = 55,
				Intensity = 3,
				EntityId = entityId
			};

			Game.EventManager.QueueEvent(MynosActionType.SetLight, lightData);
			Game.EventManager.ProcessEvents();

			var light = testLight.GetComponent<Light>();

			// Intensity 3 from the data is expected to arrive on the light as 3.0f.
			Assert.Equal(light.intensity, 3.0f);
		}
	}
}
