/*
 * Keeps snapped cameras following an entity by offsetting their position and rotation from the
 * poses recorded at snap time. Snapping records those baselines and adds the camera to the active
 * list. UpdateSystem then recomputes every active camera each frame until it is released or the
 * scene changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraSystem: MynosSystem
{
	/// <summary>
	/// Cameras updated each frame, with no duplicates.
	/// </summary>
	private List<SmartCameraComponent> activeCameras = new List<SmartCameraComponent>();
	
	public CameraSystem ()
	{
	}
	
	public override void InitSystem (Zallelia.Mynos.IGame game)
	{
		base.InitSystem (game);
		
		game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.SnapSmartCamera, this.OnSnapSmartCamera);
		game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.ReleaseSmartCamera, this.OnReleaseSmartCamera);
		game.EventManager.RegisterListener(Zallelia.Mynos.MynosEventType.SceneChanged, this.OnSceneChanged);
	}
	
	public override void UpdateSystem (float dt)
	{
		base.UpdateSystem (dt);
		
		foreach (var cam in this.activeCameras)
		{
			// Entity x movement shifts camera x the opposite way, and entity z movement shifts
			// camera y. Example: with the entity moving from x 5 to x 7 and
			// SpeedTranslateLeftRight 0.5, newPosX = InitialPosition.x + (5 − 7) × 0.5 =
			// InitialPosition.x − 1. Camera z is kept.
			float newPosX = cam.InitialPosition.x + (cam.InitialEntityPosition.x - cam.EntityToFollow.transform.position.x) * cam.SpeedTranslateLeftRight;
			float newPosY = cam.InitialPosition.y + (cam.InitialEntityPosition.z - cam.EntityToFollow.transform.position.z) * cam.SpeedTranslateUpDown;
			cam.transform.position = new Vector3(newPosX, newPosY, cam.transform.position.z);
			
			// Entity movement along +z raises pitch and movement along −x raises yaw, each scaled
			// by its speed, and roll is forced to 0.
			float rotX = (cam.InitialRotation.eulerAngles.x - (cam.InitialEntityPosition.z - cam.EntityToFollow.transform.position.z) * cam.SpeedRotateUpDown);
			float rotY = (cam.InitialRotation.eulerAngles.y + (cam.InitialEntityPosition.x - cam.EntityToFollow.transform.position.x) * cam.SpeedRotateLeftRight);
			cam.transform.rotation = Quaternion.Euler(rotX, rotY, 0f);
		}
	}
	
	private void OnSnapSmartCamera(Zallelia.Mynos.MynosEvent e)
	{
		Zallelia.Mynos.EventData.IntIntData data = e.EventData as Zallelia.Mynos.EventData.IntIntData;
		// FirstInt identifies the camera entity and SecondInt the entity to follow.
		SmartCameraComponent smartCamera = this.Game.EntitySystem.GetMynosComponent<SmartCameraComponent>(data.FirstInt);
		GameObject entityToFollow = this.Game.EntitySystem.GetEntity(data.SecondInt);
		
		SnapSmartCamera(smartCamera, entityToFollow);
	}
	
	private void OnReleaseSmartCamera(Zallelia.Mynos.MynosEvent e)
	{
		SmartCameraComponent smartCamera = this.Game.EntitySystem.GetMynosComponent<SmartCameraComponent>((int) e.EventData);
		
		ReleaseSmartCamera(smartCamera);
	}
	
	private void OnSceneChanged(Zallelia.Mynos.MynosEvent e)
	{
		this.activeCameras.Clear();
	}
	
	private void SnapSmartCamera(SmartCameraComponent smartCamera, GameObject entity)
	{
		smartCamera.EntityToFollow = entity;
		// Baselines are taken now, so re-snapping restarts the offsets from the camera's current
		// pose.
		smartCamera.InitialPosition = smartCamera.transform.position;
		smartCamera.InitialRotation = smartCamera.transform.rotation;
		smartCamera.InitialEntityPosition = entity.transform.position;
		
		// The Contains check keeps a re-snapped camera from being updated twice per frame.
		if(!this.activeCameras.Contains(smartCamera))
		{
			this.activeCameras.Add(smartCamera);
		}
	}
	
	private void ReleaseSmartCamera(SmartCameraComponent smartCamera)
	{
		this.activeCameras.Remove(smartCamera);
	}
}
