/*
 * Queues a ChangeScene event for a named scene and expects Unity to report a level load in
 * progress once the event has been processed.
 */
using UnityEngine;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class SceneSystemTest : MynosTestCase
	{
		public SceneSystemTest()
		{
		}
		
		[UnitTest]
		public void TestChangeScene()
		{		
			Game.EventManager.QueueEvent(MynosActionType.ChangeScene, "UnitTestScene2");
			Game.EventManager.ProcessEvents();
			Assert.True(Application.isLoadingLevel);
		}
	}
}
