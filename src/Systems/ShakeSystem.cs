/*
 * Periodically shakes every timer-enabled ShakeComponent in the scene by briefly moving it through
 * random offsets around its starting position. InitSystem collects those components and picks a
 * first random interval between minTime and maxTime. Each UpdateSystem call adds frame time to the
 * timer, and when the interval is reached it queues a StartShaking event per component. OnShake
 * answers those events, and any sent from elsewhere, by copying the event settings onto the
 * component and starting the doShake coroutine. SetShakeTimer events change the interval bounds
 * and add or remove a component from the timed list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using System.Collections;

/// <summary>
/// Shake system.
/// 
/// Moves the object to a random positio around the initial position --> Random shake.
/// </summary>
public class ShakeSystem : MynosSystem
{
    /// <summary>
    /// Only these components are shaken when the timer fires; InitSystem fills the list and
    /// OnTimerSet adds or removes entries, never duplicating one.
    /// </summary>
    public List<ShakeComponent> shakeComponents = new List<ShakeComponent>();
    /// <summary>
    /// One shared generator for all offset sampling, so repeated calls in the same moment do not
    /// produce the same sequence.
    /// </summary>
    private static readonly System.Random random = new System.Random();
    
    [SerializeField]
    private float minTime = 4.0f;
    [SerializeField]
    private float maxTime = 16.0f;
    [SerializeField]
    private bool unChild = true;
    [SerializeField]
    private List<string> unChildObjects = new List<string>() { "Plane" };
    [SerializeField]
    private bool debugMode = false;

    /// <summary>
    /// Seconds accumulated since the last shake; timeReached sets it back to zero.
    /// </summary>
    public float timerTime;
    /// <summary>
    /// Current random interval, re-rolled within [minTime, maxTime] every time the timer resets.
    /// </summary>
    public float timeToReach;

    public bool DebugMode
    {
        get
        {
            return debugMode;
        }
        set
        {
            debugMode = value;
        }
    } 

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        //Register shake-event
        Game.EventManager.RegisterListener(MynosActionType.StartShaking, OnShake);

        //Register shake-event
        Game.EventManager.RegisterListener(MynosActionType.SetShakeTimer, OnTimerSet);

        // Assign all shake-components.

        shakeComponents.Clear();

        // Components with UseTimer off are skipped here and can only join later through a
        // SetShakeTimer event.
        foreach (ShakeComponent c in FindObjectsOfType(typeof(ShakeComponent)))
        {
            if (c.UseTimer)
            {
                shakeComponents.Add(c);

                //generate random shakeLocations.
                generateRandomShakePoints(c.NumberOfShakePositions, c, out c.targetShakePoints);

                //save the initial position.
                c.InitialPosition = c.transform.position;
            }
            else
            {
                continue;
            }
        }

        // Runs after the list is filled, so only children of timed components are detached; with
        // parent set to null those children stay in place while the parent moves.
        if (unChild)
        {
            doUnChild(unChildObjects);
        }

        // Set the time to reach relative to the intial values.
        setRandomTimeToReach(minTime, maxTime);
    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);

        // Adds Unity's frame delta, not the dt argument, so the timer advances in real frame
        // seconds.
        setTimer(Time.deltaTime);

        // Do the shake at the right time.
        if (timeReached(timeToReach))
        {
            // Do the shake.
            foreach (ShakeComponent sc in shakeComponents)
            {
                ShakeData shakeData = new ShakeData();
                shakeData.EntityId = sc.EntityId;
                shakeData.Intensity = sc.Spread;
                shakeData.ShakePointsNumber = sc.NumberOfShakePositions;
                shakeData.RandomPositionVariety = sc.NumberOfShakePositionsRatio;
                shakeData.WaitingTime = sc.MilliSecondsToWait;
                shakeData.RandomWaitingVariety = sc.WaitingTimeSpreadRatio;

                if (sc.ShakeSoundFile != null)
                {
                    shakeData.SoundFileName = sc.ShakeSoundFile.name;
                }

                // Queued rather than handled directly; OnShake does the actual work when the event
                // manager dispatches it.
                Game.EventManager.QueueEvent(MynosActionType.StartShaking, shakeData);
            }
        }
    }

    /// <summary>
    /// Overwrites the component's shake settings with the event values before starting, so an event
    /// from anywhere changes how later timed shakes behave too.
    /// </summary>
    private void OnShake(MynosEvent e)
    {
        ShakeData data = (ShakeData)e.EventData;
        ShakeComponent sc = Game.EntitySystem.GetMynosComponent<ShakeComponent>(data.EntityId);

        sc.NumberOfShakePositions = data.ShakePointsNumber;
        sc.NumberOfShakePositionsRatio = data.RandomPositionVariety;
        sc.MilliSecondsToWait = data.WaitingTime;
        sc.WaitingTimeSpreadRatio = data.RandomWaitingVariety;
        sc.StartShaking = true;

        //Set intensity
        sc.Spread = data.Intensity;

        // A second event for a component that is still shaking starts a coroutine that exits at
        // once.
        StartCoroutine(doShake(sc));
    }

    /// <summary>
    /// Updates a component's shake settings and timer membership without starting a shake.
    /// </summary>
    private void OnTimerSet(MynosEvent e)
    {
        ShakeData data = (ShakeData)e.EventData;
        ShakeComponent sc = Game.EntitySystem.GetMynosComponent<ShakeComponent>(data.EntityId);

        sc.NumberOfShakePositions = data.ShakePointsNumber;
        sc.NumberOfShakePositionsRatio = data.RandomPositionVariety;
        sc.MilliSecondsToWait = data.WaitingTime;
        sc.WaitingTimeSpreadRatio = data.RandomWaitingVariety;

        //Set timer
        minTime = data.MinTime;
        // The new bounds only apply once the current interval ends, because timeToReach is
        // re-rolled only in resetTimer.
        maxTime = data.MaxTime;

        sc.UseTimer = data.UseTimer;

        if (data.UseTimer && !shakeComponents.Contains(sc))
        {
            shakeComponents.Add(sc);
        }
        else if (!data.UseTimer && shakeComponents.Contains(sc))
        {
            shakeComponents.Remove(sc);
        }
    }

    public void setTimer(float valueToAdd)
    {
        this.timerTime += valueToAdd;
    }

    /// <summary>
    /// Check if the time entered is equal to the timer.
    /// </summary>
    /// <param name="timeToReach"></param>
    /// <returns>True if reached; False if not.</returns>
    public bool timeReached(float timeToReach)
    {
        // Reaching the target also resets the timer and rolls a new interval, so this returns true
        // once per interval, e.g. target 7.3 s fires on the first frame at or past 7.3 s.
        if (timerTime >= timeToReach)
        {
            resetTimer();
            return true;
        }

        return false;
    }

    public void doUnChild(List<string> objectNames)
    {

        foreach (ShakeComponent sc in shakeComponents)
        {
            foreach (string s in objectNames)
            {
                Transform[] allChildren = sc.GetComponentsInChildren<Transform>();

                foreach (Transform t in allChildren)
                {
                    if (t.name == s)
                    {
                        // Detaches every descendant with a matching name, at any depth, not only
                        // direct children.
                        t.parent = null;
                    }
                }
            }

        }
    }

    public void resetTimer()
    {
        timerTime = 0f;

        // Reset the time to reach.
        setRandomTimeToReach(minTime, maxTime);
    }

    public void setRandomTimeToReach(float min, float max)
    {
        // Set the time to reach to the random value.
        timeToReach = UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Builds offsets relative to the object, not world points; each axis is drawn independently
    /// and z is always zero.
    /// </summary>
    public void generateRandomShakePoints(int numberOfPoints, ShakeComponent sc, out List<Vector3> targetPointsList) 
    {
        System.Random rand = random;
        targetPointsList = new List<Vector3>();
        targetPointsList.Clear();

        for (int i = 0; i < numberOfPoints; i++)
        {
            // Spread is divided by 100, so Spread 50 gives x and y offsets strictly between -0.5
            // and 0.5 units.
            float valX = (float) (rand.NextDouble() * (sc.Spread/100.0f) * getRandomPrefix(rand));
            float valY = (float) (rand.NextDouble() * (sc.Spread / 100.0f) * getRandomPrefix(rand));
            float valZ = 0;

            Vector3 point = new Vector3(valX, valY, valZ);

            targetPointsList.Add(point);
        }
    }

    public int getRandomPrefix(System.Random rand)
    {
        int prefix = 0;

        // Next(2) returns 0 or 1; 0 is turned into -1, giving -1 or +1 with equal chance.
        prefix = rand.Next(2);

        if (prefix == 0)
        {
            prefix = -1;
        }
        return prefix;
    }

    /// <summary>
    /// Shake object for some time.
    /// </summary>
    private IEnumerator doShake(ShakeComponent sc)
    {
        // Guards against two coroutines moving the same object at once.
        if (sc.IsShaking)
        {
            yield break;
        }

        sc.IsShaking = true;

        // Captured again on every shake, so the object returns to wherever it was when this shake
        // began.
        sc.InitialPosition = sc.transform.position;

        // Ratio must be between 0 and 1. If its too big, then they only can go to 200% of the original value.
        if (sc.NumberOfShakePositionsRatio > 1f || sc.NumberOfShakePositionsRatio < 0f)
        {
            // A negative ratio is set to 1, not 0, giving the widest range.
            sc.NumberOfShakePositionsRatio = 1f;
        }

        // For 10 positions and ratio 0.5: max 15, min 5, and the integer Range below picks 5 to
        // 14, since its upper bound is excluded.
        int maxShakes = sc.NumberOfShakePositions + (int)(sc.NumberOfShakePositions * sc.NumberOfShakePositionsRatio);
        int minShakes = sc.NumberOfShakePositions - (int)(sc.NumberOfShakePositions * sc.NumberOfShakePositionsRatio);

        // Calculate random number in range min <--> max;
        int shakeNumber = UnityEngine.Random.Range(minShakes, maxShakes);

        // generate random target points list.
        generateRandomShakePoints(shakeNumber, sc, out sc.targetShakePoints);

        String debugInfo = "Shake triggered (spread " + sc.Spread + "):\n";
              

        foreach (Vector3 offsetVector in sc.targetShakePoints)
        {
            debugInfo += "New position offset: " + offsetVector.ToString();

            //Change position

            sc.transform.position = sc.InitialPosition + offsetVector;

            // Random Wait time.

            // Ratio must be between 0 and 1. If its too big, then they only can go to 200% of the original value.
            if (sc.WaitingTimeSpreadRatio > 1f || sc.WaitingTimeSpreadRatio < 0f)
            {
                sc.WaitingTimeSpreadRatio = 1f;
            }

            float maxWaitingTime = sc.MilliSecondsToWait + sc.MilliSecondsToWait * sc.WaitingTimeSpreadRatio;
            float minWaitingTime = sc.MilliSecondsToWait - sc.MilliSecondsToWait * sc.WaitingTimeSpreadRatio;

            // For 200 ms and ratio 0.5 the wait is drawn from 100 to 300 ms, then divided by 1000
            // for WaitForSeconds.
            float randomWaitingTime = UnityEngine.Random.Range(minWaitingTime, maxWaitingTime);

            yield return new WaitForSeconds(randomWaitingTime / 1000f);
        }

        // The log is written only after the whole shake finishes, listing every offset used.
        if (DebugMode)
        {
            Debug.LogWarning(debugInfo);
        }

        sc.IsShaking = false;
        // Restores the start position so repeated shakes do not drift the object.
        sc.transform.position = sc.InitialPosition;
        yield return null;
    }
}
