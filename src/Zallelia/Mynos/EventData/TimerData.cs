namespace Zallelia.Mynos.EventData
{
	using System;

	using Zallelia.Mynos.Attributes;

	[Serializable]

	[ActionDataType(MynosActionType.AddTimer)]
	public class TimerData
	{	
		private int randomDuration;
		private int periodic ;
		
		public TimerData()
		{
			Name = string.Empty;
			ElapseCountActual = 1;
		}

		public string Name
		{
			get;
			set;
		}

		public float DurationTime
		{
			get;
			set;
		}

		public float TimeRemaining
		{
			get;
			set;
		}

		public float MaxTime
		{
			get;
			set;
		}

		public float MinTime
		{
			get;
			set;
		}
		
		public int RandomDuration
		{
			get { return randomDuration; }
			set { randomDuration = value; }
		}

		public int Periodic
		{
			get { return periodic; }
			set { periodic = value; }
		}

		public bool GetUseRandomDuration()
		{
			return randomDuration != 0;
		}

		public void SetUseRandomDuration(bool use)
		{
			randomDuration = use ? 1 : 0;
		}

		public bool GetPeriodic()
		{
			return periodic != 0;
		}

		public void SetPeriodic(bool isPeriodic)
		{
			periodic = isPeriodic ? 1 : 0;
		}

		public int ElapseCountTotal
		{
			get;
			set;
		}

		public int ElapseCountActual
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Name: {0}, durationTime: {1}, timeRemaining: {2}, minTime: {3}, maxTime: {4}, randomDuration: {5}, periodic: {6}," +
			                     " elapseCountTotal: {7}, elapseCountActual: {8}",
			                     Name, DurationTime, TimeRemaining, MinTime, MaxTime, GetUseRandomDuration(), GetPeriodic(), ElapseCountTotal, ElapseCountActual);
		}
	}
}
