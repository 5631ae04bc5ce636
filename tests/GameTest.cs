/*
 * Adds a counting TestSystem to a fresh game and checks that Game.Update reaches it and that
 * PauseGame events set Game.Pause.
 */
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class GameTest : MynosTestCase
	{
		private TestSystem testsystem;
		
		public GameTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			testsystem = Game.AddMynosSystem<TestSystem>();
		}
		
		[UnitTest]
		public void TestUpdateGame()
		{
			var count = testsystem.UpdateCount;
			Game.Update();
			// Only checks that the count changed, not by how much.
			Assert.Equal(count != testsystem.UpdateCount, true);
		}
		
		[UnitTest]
		public void TestPauseAndUnpauseGame()
		{
			var count = testsystem.UpdateCount;
			
			// The pause flag arrives in a queued event, so ProcessEvents is called before Update
			// and before the assert.
			Game.EventManager.QueueEvent(MynosActionType.PauseGame, true);
			Game.EventManager.ProcessEvents();
			
			Game.Update();
			Assert.Equal(true, Game.Pause);
			
			Game.EventManager.QueueEvent(MynosActionType.PauseGame, false);
			Game.EventManager.ProcessEvents();
			
			Game.Update();
			Assert.Equal(false, Game.Pause);
		}
	}
}
