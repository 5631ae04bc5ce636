using UnityEngine;


//-----------------------------------
// Script used to auto destruct particle systems once it ends
// Include this script on the particle root gameObject
//-----------------------------------

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken	: MonoBehaviour
{
    void Update()
    {
        // IsAlive(true) includes child systems, so the root is destroyed only after every child
        // has finished.
        if (!particleSystem.IsAlive(true))
        {
            Destroy(gameObject);
        }
    }
	
}
