/*
 * Serializable settings for a SetEmotion action on one entity: the emotion to show, its intensity,
 * delay, duration and move speed, plus a list of emotion names.
 */
namespace Zallelia.Mynos.EventData
{
	using System;
	using System.Collections.Generic;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.SetEmotion)]
	public class EmotionData : IEntityData
	{
		public EmotionData()
		{
			// Defaults are wait before the next action, a 0.5 delay, intensity 1, zero duration,
			// move speed 30 and index 0, while both name properties stay null.
			WaitBeforeNextAction = true;
			Delay = 0.5f;
			Duration = 0f;
			Intensity = 1f;
			EmotionMoveSpeed = 30;
			EmotionIndex = 0;
		}

		public string EmotionName
		{
			get;
			set;
		}

		public float EmotionMoveSpeed
		{
			get;
			set;
		}

		public string InitialEmotionName
		{
			get;
			set;
		}

		public int EntityId
		{
			get;
			set;
		}

		public int EmotionIndex
		{
			get;
			set;
		}

		public bool WaitBeforeNextAction
		{
			get;
			set;
		}

		public float Delay
		{
			get;
			set;
		}

		public float Intensity
		{
			get;
			set;
		}

		public float Duration
		{
			get;
			set;
		}

		public List<string> AvailableEmotions
		{
			get { return availableEmotions; }
			set { availableEmotions = value; }
		}

		/// <summary>
		/// Created at declaration, so the list starts empty rather than null.
		/// </summary>
		private List<string> availableEmotions = new List<string>();

		public override string ToString()
		{
			return string.Format("CharacterId: {0}, index of new emotion: {1}, duration: {2}, intensity: {3}",
			                     EntityId, EmotionIndex, Duration, Intensity);
		}
	}
}
