/*
 * Holds the translation and rotation speeds for a camera, the GameObject it follows and its
 * initial camera and entity poses.
 */
using UnityEngine;

public class SmartCameraComponent : MynosComponent
{
	#region fields
	[SerializeField]
	float speedTranslateLeftRight;
	[SerializeField]
	float speedTranslateUpDown;
	[SerializeField]
	float speedRotateLeftRight;
	[SerializeField]
	float speedRotateUpDown;
	#endregion
	#region properties
	/// <summary>
	/// These auto-properties have no SerializeField, so Unity does not save them with the scene;
	/// they hold runtime values only.
	/// </summary>
	public GameObject EntityToFollow { get; set; }
	public Vector3 InitialPosition { get; set; }
	public Quaternion InitialRotation { get; set; }
	public Vector3 InitialEntityPosition { get; set; }

	public float SpeedTranslateLeftRight
	{
		set
		{
			speedTranslateLeftRight = value;
		}
		get
		{
			return speedTranslateLeftRight;
		}
	}
	public float SpeedTranslateUpDown
	{
		set
		{
			speedTranslateUpDown = value;
		}
		get
		{
			return speedTranslateUpDown;
		}
	}
	public float SpeedRotateLeftRight
	{
		set
		{
			speedRotateLeftRight = value;
		}
		get
		{
			return speedRotateLeftRight;
		}
	}
	public float SpeedRotateUpDown
	{
		set
		{
			speedRotateUpDown = value;
		}
		get
		{
			return speedRotateUpDown;
		}
	}
	#endregion
}
