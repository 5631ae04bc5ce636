using Zallelia.Mynos;

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Profiling system for measuring the time required for the event manager and
/// system manager to execute each event or system. Also displays fps stats.
/// Profiling data will be output on the OnGUI method (for Unity only).
/// Input keys:
/// F10: toggle FPS output
/// F11: toggle event execution time output
/// F12: toggle system execution time output
/// </summary>
public class ProfilingSystem : MynosSystem
{
    /// <summary>
    /// Keys that have been programmed to handle the hiding of the gui output
    /// </summary>
    const KeyCode KeyToggleFps = KeyCode.F10;
    const KeyCode KeyToggleEventTimes = KeyCode.F11;
    const KeyCode KeyToggleSystemTimes = KeyCode.F12;


    //--------- private variables -------

    private int frameRate;
    private int frameCount;
    private float elapsedTime, frameTime;
    private float memory;
    private bool showFps, showEventTimes, showSystemUpdateTimes;

    private List<KeyValuePair<object, double>> eventTimes = new List<KeyValuePair<object, double>>();
    private List<KeyValuePair<object, double>> systemUpdateTimes = new List<KeyValuePair<object, double>>();


    /// <summary>
    /// Init the ProfilingSystem and tell it to tell the manager of events and the systemManager to watch for execution times and also
    /// register for the keyboard input events
    /// </summary>
    /// <param name='game'>
    /// Game.
    /// </param>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        // enable profiling in the event and system manager
        Game.EventManager.Profiling = true;
        Game.SystemManager.Profiling = true;

        // register key down events
        Game.EventManager.RegisterListener(MynosEventType.KeyDown, OnKeyDown);
    }

    /// <summary>
    /// Unity update method, so that the fps are calculated continuously and always available
    /// </summary>
	public void Update()
    {
        // count frames per second
        frameCount++;
        elapsedTime += Time.deltaTime;
        // The window closes once more than one second has accumulated. Example: 62 frames in 1.004
        // s gives a frame time of 1.004 / 62 * 1000 ≈ 16.2 ms and a frame rate of 62. The leftover
        // 0.004 s carries into the next window.
        if (elapsedTime > 1f)
        {
        	frameTime = (elapsedTime/ frameCount) * 1000;
            elapsedTime -= 1f;
            frameRate = frameCount;
            frameCount = 0;

            // determine the memory being used
            memory = (GC.GetTotalMemory(false) / 1000000f);
        }
    }

    /// <summary>
    /// Update the system with the new delta time and calulcate the event and system times
    /// </summary>
    /// <param name='dt'>
    /// New delta time.
    /// </param>
    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);

        UpdateEventTimes();
        UpdateSystemTimes();
    }

    /// <summary>
    /// Draw the profiling data onto the display
    /// </summary>
    public void OnGUI()
    {
        // should we output FPS?
        if (showFps && Game.DebugMode)
        {
            GUILayout.Label(string.Format("FPS: {0}", frameRate));
            GUILayout.Label(string.Format("Frame time: {0}ms", frameTime.ToString("F1")));
            GUILayout.Label(string.Format("Total game time: {0}s {1}", Time.time.ToString("F1"), Game.Pause ? "(Paused)" : string.Empty));
            GUILayout.Label("Version " + Game.Version);
            GUILayout.Label("Total allocated memory: " + memory.ToString("F2") + " MB");
        }

        if (showEventTimes && Game.DebugMode)
        {
            // should we output event times?
            foreach (KeyValuePair<object, double> x in eventTimes)
            {
                // Shown as a share of the total, e.g. 0.0123 prints as about 1.2%. A total of zero
                // yields Infinity or NaN.
                GUILayout.Label(string.Format("{0}: {1} ", x.Key, (x.Value / Game.EventManager.TotalEventTime).ToString("P1")));
            }
        }

        // should we output system update times?
        if (showSystemUpdateTimes && Game.DebugMode)
        {
            foreach (KeyValuePair<object, double> x in systemUpdateTimes)
            {
                GUILayout.Label(String.Format("{0}: {1} ", x.Key.ToString(), (x.Value / Game.SystemManager.TotalSystemUpdateTime).ToString("P1")));
            }
        }
    }

    /// <summary>
    /// Updates the event times.
    /// </summary>
    private void UpdateEventTimes()
    {
        // Copied into a local list each update so that OnGUI iterates a sorted snapshot.
        eventTimes.Clear();
        eventTimes.AddRange(Game.EventManager.EventTimes);
        eventTimes.Sort(CompareTimes);
    }

    /// <summary>
    /// Updates the system times.
    /// </summary>
    private void UpdateSystemTimes()
    {
        systemUpdateTimes.Clear();
        systemUpdateTimes.AddRange(Game.SystemManager.SystemUpdateTimes);
        systemUpdateTimes.Sort(CompareTimes);
    }

    /// <summary>
    /// Compare method that orders two system values by time, the longest first
    /// </summary>
    /// <param name='first'>First.</param>
    /// <param name='second'>Second.</param>
	private int CompareTimes(KeyValuePair<object, double> first, KeyValuePair<object, double> second)
	{
        // second is compared against first, so the largest time comes first.
        return second.Value.CompareTo(first.Value);
	}

    /// <summary>
    /// Action executed on key down. Toggles visibility of event times, system update times or
    /// fps.
    /// </summary>
    /// <param name="e">The event arguments</param>
    private void OnKeyDown(MynosEvent e)
    {
        // Equals on the boxed value matches only when the event carries a KeyCode, not its integer
        // value.
        if (e.EventData.Equals(KeyToggleFps))
        {
            showFps = !showFps;
        }
        else if (e.EventData.Equals(KeyToggleEventTimes))
        {
            showEventTimes = !showEventTimes;
        }
        else if (e.EventData.Equals(KeyToggleSystemTimes))
        {
            showSystemUpdateTimes = !showSystemUpdateTimes;
        }
    }
}
