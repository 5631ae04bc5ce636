
/*
 * Minimal MynosSystem that counts how many times UpdateSystem is called, ignoring dt, for the game
 * and system manager tests.
 */
namespace Zallelia.Mynos.Tests
{
	public class TestSystem : MynosSystem
	{
		private int updatecount;
		
		public TestSystem()
		{
		}
		
		public int UpdateCount
		{
			get
			{
				return updatecount;
			}
			set
			{
				updatecount = value;
			}
		}
		
		public override void UpdateSystem(float dt)
		{
			UpdateCount++;
		}
	}
}
