namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;
	using Zallelia.Mynos.Math;

	[Serializable]
	[ActionDataType(MynosActionType.Play2DSound)]
	[ActionDataType(MynosActionType.PlaySoundAtPosition)]
	[ActionDataType(MynosActionType.PauseSound)]
	[ActionDataType(MynosActionType.StopSound)]
	public class SoundActionData : IEntityData
	{
		public SoundActionData()
		{
			ClipName = string.Empty;
			Volume = 1f;
			Alive = false;
			FadeTime = 0f;
			SoundType = MynosSoundType.Overall;
		}

		public string ClipName
		{
			get;
			set;
		}

		public MynosSoundType SoundType
		{
			get;
			set;
		}

		public float Volume
		{
			get;
			set;
		}

		public bool Loop
		{
			get;
			set;
		}

		public int EntityId
		{
			get;
			set;
		}

		public Vector3F Position
		{
			get;
			set;
		}

		public bool Alive
		{
			get;
			set;
		}

		public float FadeTime
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Clip: {0}, type: {1}, volume: {2}, loop: {3}, entity id: {4}, position: {5}, alive: {6}, fade time: {7}, type: {8}",
			                     ClipName, SoundType, Volume, Loop, EntityId, Position.ToString(), Alive, FadeTime, SoundType.ToString());
		}
	}
}
