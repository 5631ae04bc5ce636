/*
 * Checks that a PlayAnimation action fired through the event manager reaches the Unity Animation
 * on an entity. SetUp builds a character object with entity id 0 and a single "walk" clip, then
 * rescans the entities. Each test fires the action immediately and reads the playing state, speed
 * or wrap mode back from that clip. TearDown destroys the object.
 */
using Zallelia.Mynos.EventData;
using SharpUnit;
using UnityEngine;

namespace Zallelia.Mynos.Tests
{
	public class AnimationSystemTest : MynosTestCase
	{
		#region Static Attributes =================================
		private const int TestCharacterId = 0;
		#endregion

		private GameObject testCharacter;

		public override void SetUp()
		{
			base.SetUp();

			testCharacter = new GameObject("Character");
			testCharacter.AddComponent<EntityComponent>().Id = TestCharacterId;
			// The clip is registered under "walk", the name that each test's AnimationData asks
			// for and that animation["walk"] indexes.
			testCharacter.AddComponent<Animation>().AddClip(new AnimationClip(), "walk");

			// Called only after both the EntityComponent and the Animation are on the object, so
			// the scan runs over the finished character.
			Game.EntitySystem.FindComponents();
		}

		public override void TearDown()
		{
			base.TearDown();
			// Destroyed at once rather than deferred, because the next SetUp creates another
			// object with the same entity id.
			UnityEngine.Object.DestroyImmediate(testCharacter);
		}

		#region Static Methods ====================================
		[UnitTest]
		public void TestPlayAnimation()
		{
			const MynosActionType animationActionType = MynosActionType.PlayAnimation;
			var eventData = new AnimationData()
								{
									EntityId = TestCharacterId,
									AnimationName = "walk"
								};
			Game.EventManager.FireImmediately(new MynosEvent(animationActionType, eventData));

			var gameObject = Game.EntitySystem.GetEntity(TestCharacterId).gameObject;
			var animation = gameObject.animation;
			var animationIsPlaying = animation.isPlaying;
			Assert.Equal(true, animationIsPlaying);
		}

		[UnitTest]
		public void TestPlayAnimationFast()
		{
			const MynosActionType animationActionType = MynosActionType.PlayAnimation;
			var eventData = new AnimationData()
								{
									EntityId = TestCharacterId,
									AnimationName = "walk",
									Speed = 2
								};
			Game.EventManager.FireImmediately(new MynosEvent(animationActionType, eventData));

			var gameObject = Game.EntitySystem.GetEntity(TestCharacterId).gameObject;
			var animation = gameObject.animation;
			var animationSpeed = animation["walk"].speed;
			// A Speed of 2 in AnimationData is expected to show up as 2f on the clip's state.
			Assert.Equal(2f, animationSpeed);
		}

		[UnitTest]
		public void TestLoopAnimation()
		{
			const MynosActionType animationActionType = MynosActionType.PlayAnimation;
			var eventData = new AnimationData()
								{
									EntityId = TestCharacterId,
									AnimationName = "walk",
									Loop = true
								};
			Game.EventManager.FireImmediately(new MynosEvent(animationActionType, eventData));

			var gameObject = Game.EntitySystem.GetEntity(TestCharacterId).gameObject;
			var animation = gameObject.animation;
			var animationWrapMode = animation["walk"].wrapMode;
			// Both sides are cast to int, so the assertion compares the enum's integer values.
			Assert.Equal((int)WrapMode.Loop, (int)animationWrapMode);

		}
		#endregion

	}
}
