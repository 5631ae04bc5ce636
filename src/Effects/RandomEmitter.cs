/*
 * Sets the emission rate to a new random value between the two constants on every frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class RandomEmitter : MonoBehaviour {
	public float _firstConstant;
	public float _secountConstant = 10.0f; 
	
	void Update () 
	{
		particleSystem.emissionRate = Random.Range(_firstConstant, _secountConstant);
	}
}
