/*
 * Checks that ActivateEntity and DeactivateEntity events, queued and then processed, switch an
 * entity's GameObject on or off when it is addressed by Id.
 */
using UnityEngine;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class EntitySystemTest : MynosTestCase
	{
		private EntityComponent entity;
		private GameObject entityObject;
		private int entityId = 33;
		
		public EntitySystemTest()
		{
		}
		
		public override void SetUp()
		{
			// Created before base.SetUp, so the entity already exists when the game component is
			// added and its first frame runs; this fixture never calls FindComponents itself.
			entityObject = new GameObject("Entity");
			entity = entityObject.AddComponent<EntityComponent>();
			entity.Id = entityId;
			
			base.SetUp();
		}
		
		public override void TearDown()
		{
			base.TearDown();
			
			UnityEngine.Object.DestroyImmediate(entityObject);
		}
		
		[UnitTest]
		public void TestActivateEntity()
		{
			// Starts inactive so the assert sees the event's effect rather than the default active
			// state.
			entity.gameObject.SetActive(false);
			Game.EventManager.QueueEvent(MynosActionType.ActivateEntity, entityId);
			Game.EventManager.ProcessEvents();
			Assert.Equal(true, entity.gameObject.activeInHierarchy);
		}
		
		[UnitTest]
		public void TestDeactivateEntity()
		{
			entity.gameObject.SetActive(true);
			Game.EventManager.QueueEvent(MynosActionType.DeactivateEntity, entityId);
			Game.EventManager.ProcessEvents();
			Assert.Equal(false, entity.gameObject.activeInHierarchy);
		}

		
	}
}
