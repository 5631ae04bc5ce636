using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

/// <summary>
/// Listens to achievement events of the game.
/// </summary>
public class AchievementsSystem : MynosSystem
{
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		Game.EventManager.RegisterListener(MynosActionType.AddAchievement, OnAddAchievement);
	}

	public void OnAddAchievement(MynosEvent e)
	{
		// Direct cast: an event carrying any other data type throws InvalidCastException.
		AchievementData data = (AchievementData)e.EventData;
	}
}
