/*
 * Sets this renderer's shared texture to imageOne when a FlickerLightObservable reports on, and to
 * imageTwo when it reports off.
 */
using UnityEngine;

public class FlickerTextureObserver : MonoBehaviour, MonoObserver
{
	public Texture imageOne;
	public Texture imageTwo;
	

	public FlickerLightObservable ObjectToReactTo;
	
	void Start ()
	{
		// imageOne is shown before any notification arrives.
		renderer.sharedMaterial.mainTexture = imageOne;
		ObjectToReactTo.AddObserver (this);
	}
	
	void Update ()
	{
	}
	
	public void ObserverUpdate (MonoObservable sender, object data)
	{
		
		if (data is bool) {
			bool state = (bool)data;
			if(state)
			{
				UpdateTexture(imageOne);
			}
			else
			{
				UpdateTexture(imageTwo);
			}
		}

	}
	
	/// <summary>
	/// A null texture disables the renderer, and the next non-null texture enables it again.
	/// </summary>
	void UpdateTexture(Texture tex)
	{
		if(tex!=null)
		{
			if(!renderer.enabled)
				renderer.enabled = true;
				
			renderer.sharedMaterial.mainTexture = tex;
		}
		else
		{
			renderer.enabled = false;
		}
	}
}
