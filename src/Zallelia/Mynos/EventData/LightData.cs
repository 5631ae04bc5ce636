namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.SetLight)]
	public class LightData : IEntityData
	{
		public int EntityId
		{
			get;
			set;
		}

		public float ColorR
		{
			get;
			set;
		}

		public float ColorG
		{
			get;
			set;
		}

		public float ColorB
		{
			get;
			set;
		}

		public float ColorA
		{
			get;
			set;
		}

		public float Intensity
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Entity id: {0}, red: {1}, green: {2}, blue: {3}, alpha: {4}, intensity: {5}",
			                     EntityId, ColorR, ColorG, ColorB, ColorA, Intensity);
		}
	}
}
