using Zallelia.Mynos;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.EventData;

/// <summary>
/// The System responsible for checking time events.
/// </summary>
public class TimerSystem : MynosSystem
{
	#region fields

	/// <summary>
	/// A timer name is kept in at most one of the running and paused collections, and only running
	/// timers count down.
	/// </summary>
	bool isPaused = false;
	
	private AlcatrazDictionary<string, TimerData> timers = new AlcatrazDictionary<string, TimerData>();
	private AlcatrazDictionary<string, TimerData> pausedTimers = new AlcatrazDictionary<string, TimerData>();

	#endregion
	
	#region properties

	public int TimersCount
	{
		get
		{
			return timers.GetCount();
		}
	}

	public AlcatrazDictionary<string, TimerData> Timers
	{
		get
		{
			return timers;
		}
		// The setter replaces the whole collection.
		set
		{
			timers = value;
		}
	}

	public AlcatrazDictionary<string, TimerData> PausedTimers
	{
		get
		{
			return pausedTimers;
		}
		set
		{
			pausedTimers = value;
		}
	}

	#endregion

	#region MynosSystem

	/// <summary>
	/// Initializes this System.
	/// </summary>
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);

		Game.EventManager.RegisterListener(MynosActionType.AddTimer, OnAddTimer);
		Game.EventManager.RegisterListener(MynosActionType.StopTimer, OnStopTimer);
		// A scene change also clears paused timers.
		Game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnChangeScene);
		Game.EventManager.RegisterListener(MynosActionType.PauseTimer, OnPauseTimer);
		Game.EventManager.RegisterListener(MynosActionType.PauseEventQueuesAndTimers, OnPauseEventQueuesAndTimers);
	}

	/// <summary>
	/// Updates this System.
	/// </summary>
	/// <param name="dt">Frame Time Delta</param>
	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);

		// If the game is paused don't do anything
		if (Game.Pause || isPaused)
		{
			return;
		}

		// Decrement current timers
		var removeTimers = new System.Collections.Generic.List<string>();
		foreach (var timer in timers)
		{
			timer.Value.TimeRemaining -= dt;
			// One frame can fire several elapses. With a duration of 0.5 and dt of 1.2, remaining
			// goes -0.7, then -0.2, then 0.3, so it fires twice. The Contains check ends the loop
			// once the timer is marked for removal.
			while (timer.Value.TimeRemaining <= 0f && !removeTimers.Contains(timer.Key))
			{
				Game.EventManager.QueueEvent(MynosEventType.TimerElapsed, timer.Value.Name);

				// Update elapse count
				timer.Value.ElapseCountActual++;
				
				// The count is 1 at the first check, so a non-periodic timer with ElapseCountTotal
				// of zero or less never matches and keeps repeating.
				if (timer.Value.GetPeriodic() || timer.Value.ElapseCountActual != timer.Value.ElapseCountTotal)
				{
					if (timer.Value.GetUseRandomDuration())
					{
						timer.Value.DurationTime = RandomTime(timer.Value.MinTime, timer.Value.MaxTime);
					}

					timer.Value.TimeRemaining += timer.Value.DurationTime;

					// A duration of zero or less is replaced by 1 s so the loop above can end.
					if (timer.Value.DurationTime <= 0f)
					{
						timer.Value.TimeRemaining = 1f;
					}
				}
				else
				{
					removeTimers.Add(timer.Key);
				}
			}
		}

		// Removing all expired timers
		foreach (var expiredTimer in removeTimers)
		{
			timers.Remove(expiredTimer);
		}
	}

	#endregion

	#region EventManager

	private void OnAddTimer(MynosEvent e)
	{
		TimerData timerData = (TimerData)e.EventData;
		AddTimer(timerData.Name, timerData.DurationTime, timerData.GetPeriodic(), timerData.MinTime, timerData.MaxTime, timerData.GetUseRandomDuration(), timerData.ElapseCountTotal);
	}

	private void OnStopTimer(MynosEvent e)
	{
		StopTimer((string)e.EventData);
	}

	private void OnChangeScene(MynosEvent e)
	{
		// On level change, remove all running timers
		StopEveryTimer();
	}
	
	/// <summary>
	/// Adds a new timer to the time system
	/// </summary>
	/// <param name="name">name of the new timer</param>
	/// <param name="durationTime">time between until the event is launched</param>
	/// <param name="periodic">if true, will repeat everytime his duration ticks</param>
	private void AddTimer(string name, float durationTime, bool periodic, float minTime, float maxTime, bool randomDuration, int elapseCountTotal)
	{
		// A duplicate running name throws before the paused collection is checked.
		if (timers.ContainsKey(name))
		{
			throw new System.ArgumentException(string.Format("Timer {0} already exists.", name));
		}

		// Adding a name that is currently paused only resumes that timer. All the new parameters
		// are ignored.
		if (pausedTimers.ContainsKey(name))
		{
			PauseTimer(name, false);	
		}
		else
		{
			
			TimerData newTimer = new TimerData();
			newTimer.Name = name;
			newTimer.SetPeriodic(periodic);
			newTimer.SetUseRandomDuration(randomDuration);
			newTimer.MinTime = minTime;
			newTimer.MaxTime = maxTime;
			newTimer.ElapseCountTotal = elapseCountTotal;

			if (randomDuration)
			{
				newTimer.DurationTime = RandomTime(minTime, maxTime);
			}
			else
			{
				newTimer.DurationTime = durationTime;
			}

			newTimer.ElapseCountActual = 0;
			newTimer.TimeRemaining = newTimer.DurationTime;

			timers.Add(name, newTimer);	
		}
		
	}
	
	/// <summary>
	/// Removes manually a specified timer
	/// </summary>
	/// <param name="name">name of the timer to be deleted</param>
	private void StopTimer(string name)
	{
		// The running collection is checked first, then the paused one. A name in neither throws.
		if (!timers.Remove(name) && !pausedTimers.Remove(name))
		{
			throw new System.ArgumentNullException(string.Format("Timer {0} does not exist.", name));
		}
	}
	
	/// <summary>
	/// Removes all existing timers. This will occur on a change of game level.
	/// </summary>
	private void StopEveryTimer()
	{
		timers.Clear();
		pausedTimers.Clear();
	}

	private void OnPauseTimer(MynosEvent e)
	{
		var data = (SetBoolActionData)e.EventData;
		PauseTimer(data.VariableName, data.VariableValue);
	}

	private void PauseTimer(string timerName, bool toPause)
	{
		TimerData timerData = null;
		if (toPause)
		{
			if (timers.TryGetValue(timerName, out timerData))
			{
				pausedTimers.Add(timerName, timerData);
				timers.Remove(timerName);
			}
			else
			{
				UnityEngine.Debug.LogError("Not able to pause timer: " + timerName + ", timer not found.");
			}
		}
		else
		{
			if (pausedTimers.TryGetValue(timerName, out timerData))
			{
				timers.Add(timerName, timerData);
				pausedTimers.Remove(timerName);
			}
			else
			{
				UnityEngine.Debug.LogError("Not able to resume timer: " + timerName + ", timer not found.");
			}
		}
	}

	/// <summary>
	/// Gets a random float between a minimum and a maximum value.
	/// </summary>
	/// <returns>random time</returns>
	private float RandomTime(float minTime, float maxTime)
	{
		// Random.value lies in [0, 1], so min 2 and max 5 give a value from 2 to 5.
		return UnityEngine.Random.value * (maxTime - minTime) + minTime;
	}

	private void OnPauseEventQueuesAndTimers(MynosEvent e)
	{
		// This sets the pause state rather than toggling it. EventData must be a boxed bool.
		isPaused = (bool)e.EventData;
	}
	#endregion
}
