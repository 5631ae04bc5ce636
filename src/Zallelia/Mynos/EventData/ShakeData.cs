namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.SetShakeTimer)]
	[ActionDataType(MynosActionType.StartShaking)]
	public class ShakeData : IEntityData
	{
		public ShakeData()
		{
			ShakePointsNumber = 16;
			RandomPositionVariety = 0.5f;
			WaitingTime = 30f;
			RandomWaitingVariety = 0.5f;
			UseTimer = false;
			SoundVolume = 1f;
		}

		public int EntityId
		{
			get;
			set;
		}

		public int ShakePointsNumber
		{
			get;
			set;
		}

		public float RandomPositionVariety
		{
			get;
			set;
		}

		public float WaitingTime
		{
			get;
			set;
		}

		public float RandomWaitingVariety
		{
			get;
			set;
		}

		public float Intensity
		{
			get;
			set;
		}

		public string SoundFileName
		{
			get;
			set;
		}

		public float SoundVolume
		{
			get;
			set;
		}

		public bool UseTimer
		{
			get;
			set;
		}

		public float MinTime
		{
			get;
			set;
		}

		public float MaxTime
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format(
				"Entity ID: {0}, Number of shake points: {1}, Point variety {2}, Wainting time: {3}, Waiting variety {4}, Intensity {5}, Sound file {6}",
				EntityId, ShakePointsNumber, RandomPositionVariety, WaitingTime, RandomWaitingVariety, Intensity, SoundFileName);
		}		
	}
}
