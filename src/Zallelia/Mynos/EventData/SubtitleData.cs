/*
 * Serializable description of one subtitle line: its screen position, start and end times, a text
 * id with its text, and a GUI skin name.
 */
namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Math;

	
	[Serializable]
	public class SubtitleData
	{
		public SubtitleData()
		{
			Text = string.Empty;
			// New subtitles use the "DefaultGuiSkin" skin name and empty text, while the other
			// properties keep their type defaults.
			GuiSkin = "DefaultGuiSkin";
		}

		public Vector2F Position
		{
			get;
			set;
		}

		public float StartTime
		{
			get;
			set;
		}

		public float EndTime
		{
			get;
			set;
		}

		public int TextId
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		public string GuiSkin
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Position: {0}, starttime: {1}, endtime: {2}, textid: {3}, text: {4}, gui skin: {5}",
				Position.ToString(), StartTime, EndTime, TextId, Text, GuiSkin);
		}
	}
}
