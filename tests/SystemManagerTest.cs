/*
 * Checks that a system added through Game.AddMynosSystem can be fetched by type, and that null
 * arguments to GetSystem and AddSystem throw.
 */
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class SystemManagerTest : MynosTestCase
	{
		private TestSystem system;
		
		public SystemManagerTest()
		{
		}
		
		public override void SetUp()
		{
			base.SetUp();
			
			system = Game.AddMynosSystem<TestSystem>();
		}
		
		[UnitTest]
		public void TestAddAndGetSystem()
		{		
			var returnedSystem = Game.SystemManager.GetSystem(typeof(TestSystem));
            // Expects the very instance that AddMynosSystem returned.
            Assert.Equal(returnedSystem, system);
		}
		
		[UnitTest]
		public void TestGetNullSystem()
		{		
			// Catching ArgumentException also accepts its subclass ArgumentNullException, so
			// either exception satisfies this test.
			try
			{	
				Game.SystemManager.GetSystem(null);
				Assert.Fail("ArgumentException expected but not thrown.");
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		[UnitTest]
		public void TestAddNullSystem()
		{		
			try
			{
				Game.SystemManager.AddSystem(null);
				Assert.Fail("ArgumentNullException expected but not thrown.");
			}
			catch(System.ArgumentNullException)
			{
			}
		}
	}
}
