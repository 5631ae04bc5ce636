/*
 * Fires SetMainCharacter with id 1 immediately, then fetches the CharacterSystem from the system
 * manager and checks that its main character id became 1.
 */
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class CharacterSystemTest : MynosTestCase
	{
		[UnitTest]
		public void TestSetMainCharacter()
		{
			const int mainCharacterId = 1;

			Game.EventManager.FireImmediately(new MynosEvent(MynosActionType.SetMainCharacter, mainCharacterId));
			var characterSystem = Game.SystemManager.GetSystem(typeof(CharacterSystem)) as CharacterSystem;

			Assert.Equal(mainCharacterId, characterSystem.MainCharacterId);
		}	
	}
}
