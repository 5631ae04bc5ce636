/*
 * Serializable settings for a FadeOutSound action, holding a clip name and a fade-out time that
 * start as an empty name and zero.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.FadeOutSound)]
	public class FadeOutSoundData
	{
		public FadeOutSoundData()
		{
			ClipName = string.Empty;
			FadeOutTime = 0;
		}

		public string ClipName
		{
			get;
			set;
		}

		public float FadeOutTime
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Clip: {0}, fade time: {1}",
			                     ClipName,
			                     FadeOutTime.ToString());
		}
	}
}
