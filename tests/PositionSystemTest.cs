/*
 * Checks the position, translation, rotation and look-at events applied to entity 33 through the
 * game's event queue. SetUp registers the entity with FindComponents after the base setup has
 * created the game. Each test queues one or more IntVector3FData or IntIntData events and handles
 * them all in a single ProcessEvents call. It then reads the result back from the entity's
 * transform through ToMynosVector. The multi-event tests depend on queued events being handled in
 * the order they were queued.
 */
using UnityEngine;
using SharpUnit;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Extensions;

using Zallelia.Mynos.EventData;

namespace Zallelia.Mynos.Tests
{
	public class PositionSystemTest : MynosTestCase
	{
		private EntityComponent entity;
		private EntitySystem entitySystem; 
		private int entityId = 33;
		private GameObject entityObject;
		
		public PositionSystemTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			
			entitySystem = Game.SystemManager.GetSystem(typeof(EntitySystem)) as EntitySystem;
			
			entityObject = new GameObject("Entity");
			entity = entityObject.AddComponent<EntityComponent>();
			entity.Id = entityId;
			// The entity is created after the game, so it is registered explicitly before any test
			// addresses it by Id.
			entitySystem.FindComponents();
		}
		
		public override void TearDown()
		{
			base.TearDown();
			
			UnityEngine.Object.DestroyImmediate(entityObject);
		}
		
		[UnitTest]
		public void TestSetPosition()
		{		
			var data = new IntVector3FData();
            data.Vector3F = new Vector3F(10.0f, 10, 0);
            data.Int = entityId;
						
			Game.EventManager.QueueEvent(MynosActionType.SetPosition, data);
			
			Game.EventManager.ProcessEvents();
			
			Assert.Equal(data.Vector3F, entitySystem.GetEntity(entityId).transform.position.ToMynosVector());
		}
		
		[UnitTest]
		public void TestTranslate()
		{		
			var data = new IntVector3FData();
            data.Vector3F = new Vector3F(1.0f, 2, 3);
            data.Int = entityId;
						
			Game.EventManager.QueueEvent(MynosActionType.SetPosition, data);
			
			data = new IntVector3FData();
            data.Vector3F = new Vector3F(4.0f, 5, 6);
            data.Int = entityId;
						
			// Both events run in one ProcessEvents call: position (1,2,3) followed by the offset
			// (4,5,6) gives (5,7,9), which holds only if Translate is applied after SetPosition.
			Game.EventManager.QueueEvent(MynosActionType.Translate, data);
						
			Game.EventManager.ProcessEvents();
			
			Assert.Equal(new Vector3F(5.0f, 7, 9), entitySystem.GetEntity(entityId).transform.position.ToMynosVector());
		}

		[UnitTest]
		public void TestSetRotation()
		{		
			var data = new IntVector3FData();
            // The test expects 90 degrees about X to read back from eulerAngles as the same
            // vector.
            data.Vector3F = new Vector3F(90.0f, 0, 0);
            data.Int = entityId;
						
			Game.EventManager.QueueEvent(MynosActionType.SetRotation, data);
			
			Game.EventManager.ProcessEvents();
			
			var angles = entitySystem.GetEntity(entityId).transform.eulerAngles.ToMynosVector();
			Assert.Equal(data.Vector3F, angles);
		}
		
		[UnitTest]
		public void TestLookAt()
		{
			// A second entity, Id 34, serves as the look target and is registered with another
			// FindComponents call.
			var otherObject = new GameObject("EntityLook");
			var otherEntity = otherObject.AddComponent<EntityComponent>();
			otherEntity.Id = 34;
			Game.EntitySystem.FindComponents();
			
			var data = new IntVector3FData();
            data.Vector3F = new Vector3F(10, 10, 0);
            data.Int = entityId;
			Game.EventManager.QueueEvent(MynosActionType.SetPosition, data);
			
			data = new IntVector3FData();
            data.Vector3F = new Vector3F(10, 0, 0);
            data.Int = 34;
			Game.EventManager.QueueEvent(MynosActionType.SetPosition, data);
			
			var lookAtData = new IntIntData();
			lookAtData.FirstInt = entityId;
			lookAtData.SecondInt = 34;
			// Entity 33 sits at (10,10,0) and 34 at (10,0,0), so the direction from 33 to 34 is
			// (0,-10,0), straight down; the test expects that to read back as a 90-degree rotation
			// about X.
			Game.EventManager.QueueEvent(MynosActionType.LookAt, lookAtData);
			
			Game.EventManager.ProcessEvents();
			
			var angles = entitySystem.GetEntity(entityId).transform.eulerAngles.ToMynosVector();
			Assert.Equal(new Vector3F(90, 0, 0), angles);
			
			// Destroyed here because TearDown removes only the fixture's own entity.
			UnityEngine.Object.DestroyImmediate(otherObject);
		}
		
	}
}
