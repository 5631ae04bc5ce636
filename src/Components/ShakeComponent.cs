/*
 * Holds inspector-editable settings and runtime state for shaking an object: a timer switch, a
 * start flag, how many shake positions to use, their spread and waiting times, a sound clip, the
 * stored initial position and a list of target shake points. Every property reads or writes its
 * backing field directly, with no checks or side effects.
 */
using UnityEngine;

using System.Collections.Generic;

public class ShakeComponent : MynosComponent
{
	#region fields
	[SerializeField]
	bool useTimer = true;
	[SerializeField]
	bool startShaking = false;
	[SerializeField]
	int numberOfShakePositions = 16;
	/// <summary>
	/// Ratio, spread and waiting-time values are stored exactly as given; this class applies no
	/// clamping or range check.
	/// </summary>
	[SerializeField]
	float numberOfShakePositionsRatio = 0.5f;
	[SerializeField]
	float spread = 6;
	[SerializeField]
	float milliSecondsToWait = 30;
	[SerializeField]
	float waitingTimeSpreadRatio = 0.5f;
	[SerializeField]
	AudioClip shakeSoundFile;
	[SerializeField]
	bool isShaking = false;
	[SerializeField]
	Vector3 initialPosition;

	/// <summary>
	/// Public mutable list handed out by reference; it starts empty rather than null.
	/// </summary>
	public List<Vector3> targetShakePoints = new List<Vector3>();
	#endregion
	#region properties
	public bool IsShaking
	{
		get { return isShaking; } set { isShaking = value; }
	}
	public Vector3 InitialPosition
	{
		get { return initialPosition; }
		set { initialPosition = value; }
	}
	public bool UseTimer
	{
		set
		{
			useTimer = value;
		}
		get
		{
			return useTimer;
		}
	}
	public int NumberOfShakePositions
	{
		set
		{
			numberOfShakePositions = value;
		}
		get
		{
			return numberOfShakePositions;
		}
	}
	public float NumberOfShakePositionsRatio
	{
		set
		{
			numberOfShakePositionsRatio = value;
		}
		get
		{
			return numberOfShakePositionsRatio;
		}
	}
	public float Spread
	{
		set
		{
			spread = value;
		}
		get
		{
			return spread;
		}
	}
	public float WaitingTimeSpreadRatio
	{
		set
		{
			waitingTimeSpreadRatio = value;
		}
		get
		{
			return waitingTimeSpreadRatio;
		}
	}
	public float MilliSecondsToWait
	{
		set
		{
			milliSecondsToWait = value;
		}
		get
		{
			return milliSecondsToWait;
		}
	}
	public AudioClip ShakeSoundFile
	{
		set
		{
			shakeSoundFile = value;
		}
		get
		{
			return shakeSoundFile;
		}
	}
	public bool StartShaking
	{
		set
		{
			startShaking = value;
		}
		get
		{
			return startShaking;
		}
	}
	#endregion
}
