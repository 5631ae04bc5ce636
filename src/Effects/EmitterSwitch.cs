/*
 * Toggles the particle system's emission on and off after random intervals between the two
 * constants.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EmitterSwitch : MonoBehaviour {

	
	public float _firstConstant;
	public float _secountConstant = 10.0f; 
	
	float m_time;
	float m_value;
	
	
	void Start () 
	{
		m_time = 0.0f;
		// Negative bounds are corrected: the lower becomes 0 and the upper becomes 1.
		if (_firstConstant < 0.0f)
		{
			_firstConstant = 0.0f;
		}
		if (_secountConstant < 0.0f)
		{
			_secountConstant = 1.0f;
		}
		m_value = Random.Range(_firstConstant, _secountConstant);
	}
	
	
	void Update () 
	{
		m_time += Time.deltaTime;
		if (m_time >m_value)
		{
			// Each toggle starts a fresh random interval.
			m_time = 0;
			m_value = Random.Range(_firstConstant, _secountConstant);
			particleSystem.enableEmission = !particleSystem.enableEmission;
		}
	}
}
