namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]
	[ActionDataType(MynosActionType.SetResolution)]
	public class ResolutionData
	{
		public int Width
		{
			get;
			set;
		}
		
		public int Height
		{
			get;
			set;
		}

		public int RefreshRate
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Width: {0}, height: {1}, refresh rate: {2}", Width, Height, RefreshRate);
		}        
	}
}
