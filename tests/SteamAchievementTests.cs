/*
 * Fires the achievement actions straight into the event manager and reads the results back from
 * the SteamAPI singleton, which must already be initialized. AddAchievement is checked with a
 * plain name and with an AchievementData, and ClearAchievements with null data must unset what was
 * added.
 */
using SharpUnit;
using Zallelia.Ecosystems.Steam;
using Zallelia.Mynos.EventData;
using Zallelia.Utilities;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Achievements reach Steam's native library (here its stand-in) through SteamAchievementSystem.</summary>
	public class SteamAchievementTests : MynosTestCase
	{
		[UnitTest]
		public void TestAddAndClearAchievements()
		{
			SteamAPI steam = LazySingleton<SteamAPI>.Instance;
			Assert.True(steam.IsInitialized());

			// FireImmediately handles the event at once, so the check can follow without running
			// frames.
			Game.EventManager.FireImmediately(MynosActionType.AddAchievement, "ACH_WIN_ONE_GAME");
			Assert.True(steam.GetAchievement("ACH_WIN_ONE_GAME"));
			Assert.False(steam.GetAchievement("ACH_TRAVEL_FAR"));
			// the action's declared data
			Game.EventManager.FireImmediately(MynosActionType.AddAchievement, new AchievementData("ACH_TRAVEL_FAR"));
			Assert.True(steam.GetAchievement("ACH_TRAVEL_FAR"), "the achievement of an AchievementData is set");

			Game.EventManager.FireImmediately(MynosActionType.ClearAchievements, null);
			Assert.False(steam.GetAchievement("ACH_WIN_ONE_GAME"));
		}
	}
}
