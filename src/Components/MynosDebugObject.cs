/*
 * Counts a set lifetime down by frame time and destroys its game object once it reaches zero.
 */
using UnityEngine;

public class MynosDebugObject : MonoBehaviour
{
	private float lifetime;

	private bool hasLifetime = false;

	public float Lifetime
	{
		get { return lifetime; }
		set { lifetime = value; hasLifetime = true; }
	}

	public bool HasLifetime
	{
		get { return hasLifetime; }
	}

	public void Update () 
	{
		if (hasLifetime)
		{
			lifetime -= Time.deltaTime;
			if (lifetime <= 0.0f)
			{
				Destroy(this.gameObject);
			}
		}
	}
}
