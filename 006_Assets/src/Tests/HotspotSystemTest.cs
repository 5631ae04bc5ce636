using SharpUnit;

using Zallelia.Mynos.EventData;

namespace Zallelia.Mynos.Tests
{
	public class HotspotSystemTest : MynosTestCase
	{    
		private int hotspotId = 1000000006;
		private int walkToPointId = 21;
		
		public HotspotSystemTest()
		{
		}
		
		[UnitTest]
		public void TestSetWalkToPoint()
		{		
			var hotspot = Game.EntitySystem.GetMynosComponent<HotspotComponent>(hotspotId);
			Assert.NotNull(hotspot);
			Assert.Null(hotspot.WalkToPoint);
			
			var walkToPoint = Game.EntitySystem.GetMynosComponent<WalkToPointComponent>(walkToPointId);
			Assert.NotNull(walkToPoint);
			
			var hotspotData = new IntIntData(hotspotId, walkToPointId);
			MynosEvent e = new MynosEvent(MynosActionType.SetWalkToPoint, hotspotData);
			Game.EventManager.FireImmediately(e);

			Assert.Equal(hotspot.WalkToPoint != null, walkToPoint != null);
		}
	}
}
