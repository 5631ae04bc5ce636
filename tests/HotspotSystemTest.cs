/*
 * Builds a hotspot entity and a walk-to point entity, fires a SetWalkToPoint event and checks that
 * the hotspot ends up linked to a walk-to point. Both objects are created before base.SetUp and
 * destroyed after base.TearDown. The game looks them up by entity Id through
 * EntitySystem.GetMynosComponent.
 */
using SharpUnit;

using Zallelia.Mynos.EventData;

namespace Zallelia.Mynos.Tests
{
	public class HotspotSystemTest : MynosTestCase
	{    
		private int hotspotId = 1000000006;
		private int walkToPointId = 21;
		
		private UnityEngine.GameObject hotspotObject;
		private UnityEngine.GameObject walkToPointObject;
		
		public HotspotSystemTest()
		{
		}
		
		// the test scene's hotspot and walk-to point, which the game finds at its start
		public override void SetUp()
		{
			hotspotObject = new UnityEngine.GameObject("Hotspot");
			hotspotObject.AddComponent<EntityComponent>().Id = hotspotId;
			hotspotObject.AddComponent<HotspotComponent>();
			walkToPointObject = new UnityEngine.GameObject("WalkToPoint");
			walkToPointObject.AddComponent<EntityComponent>().Id = walkToPointId;
			walkToPointObject.AddComponent<UnityEngine.MeshRenderer>();
			walkToPointObject.AddComponent<WalkToPointComponent>();
			base.SetUp();
		}
		
		public override void TearDown()
		{
			base.TearDown();
			UnityEngine.Object.DestroyImmediate(hotspotObject);
			UnityEngine.Object.DestroyImmediate(walkToPointObject);
		}
		
		[UnitTest]
		public void TestSetWalkToPoint()
		{		
			var hotspot = Game.EntitySystem.GetMynosComponent<HotspotComponent>(hotspotId);
			Assert.NotNull(hotspot);
			Assert.Null(hotspot.WalkToPoint);
			
			var walkToPoint = Game.EntitySystem.GetMynosComponent<WalkToPointComponent>(walkToPointId);
			Assert.NotNull(walkToPoint);
			
			// The first int is the hotspot Id and the second is the walk-to point Id.
			var hotspotData = new IntIntData(hotspotId, walkToPointId);
			MynosEvent e = new MynosEvent(MynosActionType.SetWalkToPoint, hotspotData);
			Game.EventManager.FireImmediately(e);

			// walkToPoint was asserted non-null above, so this passes only if the hotspot's
			// WalkToPoint is now non-null; it does not check that it is that exact component.
			Assert.Equal(hotspot.WalkToPoint != null, walkToPoint != null);
		}
	}
}
