/*
 * Serializable data for AddAchievement events, holding only the achievement's id.
 */
using System;
using Zallelia.Mynos.Attributes;

namespace Zallelia.Mynos.EventData
{
	[Serializable]
	[ActionDataType(MynosActionType.AddAchievement)]
	public class AchievementData
	{
		/// <summary>
		/// Leaves AchievementId null.
		/// </summary>
		public AchievementData ()
		{
			
		}
		
		public AchievementData (string id)
		{
			AchievementId = id;
		}
		
		public string AchievementId {
			get;
			set;
		}
	}
}
