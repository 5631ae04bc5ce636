/*
 * Pulses a radial blur and brightness on this renderer's material, driven by an integer health
 * variable read each frame from the VariableSystem on the active GamePrefab. Whenever health
 * changes, the pulse's peak and duration are rescaled, so lower health gives a stronger and longer
 * pulse. Each cycle ramps up, fades back, holds at the minimum for pauseTime, and then repeats.
 * While a HitEffect on the same object is enabled, this component writes nothing and keeps its
 * timer at zero.
 */
using UnityEngine;

public class HealthEffect : MonoBehaviour
{
	public Shader shader = null;
	
	public float maxFadeTime = 10f;
	public float maxBlur = 0.1f;
	public float minBlur = 0f;
	
	
	public float minBright = 1.0f;
	public float maxBright = 5f;
	
    public int maxHealth = 10;
    public string healthVariable = "POW_fight_HPJoe";
    private int prevHealth = -1;
	
	private float runnedTime = 0;
	private float blurDelta;
	private float currentBlur;
	
	private float brightDelta;
	private float currentBright;
	
	private MynosGame Game = null;
    private GameObject gamePrefab = null;

    private HitEffect hitEffect = null;

    private float pauseTime;
    private float maxBlurAdjusted;
    private float maxBrightAdjusted;
    private float maxFadeTimeAdjusted;
    

	// Use this for initialization
	void Start () {
        runnedTime = 0f;
        blurDelta = maxBlur - minBlur;
        brightDelta = maxBright - minBright;
        // FindObjectsOfTypeAll also returns inactive objects, so the activeInHierarchy test picks
        // the live GamePrefab. The HitEffect is looked up only once that object is found.
        Object[] objects = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(GameObject));
        foreach (object o in objects) {
            if (((GameObject)o).name.Equals("GamePrefab") && ((GameObject)o).activeInHierarchy) {
                gamePrefab = (GameObject)o;
                hitEffect = GetComponents<HitEffect>()[0];
                break;
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        int curHealth = gamePrefab.GetComponent<VariableSystem>().GetIntValue(healthVariable);
        Debug.Log("maxHealth: " + curHealth);
        // prevHealth starts at -1, so the limits are always computed on the first frame.
        if (curHealth != prevHealth) {
            runnedTime = 0;

            // Peaks shrink linearly with health. With maxHealth 10 and health 4: blur
            // 0.1-0.04=0.06, bright 5-2=3 (clamped to at least minBright), fade 10-4=6.
            maxBlurAdjusted = maxBlur - ((maxBlur * curHealth) / maxHealth);
            if (maxBlurAdjusted < minBlur) {
                maxBlurAdjusted = minBlur;
            }
            maxBrightAdjusted = maxBright - ((maxBright * curHealth) / maxHealth);
            if (maxBrightAdjusted < minBright) {
                maxBrightAdjusted = minBright;
            }
            maxFadeTimeAdjusted = maxFadeTime - ((maxFadeTime * curHealth) / maxHealth);
            // The pause fills the rest of a cycle of maxHealth seconds: with health 4, the fade
            // lasts 6 and the pause 4.
            pauseTime = maxHealth - maxFadeTimeAdjusted;

            blurDelta = maxBlurAdjusted - minBlur;
            brightDelta = maxBrightAdjusted - minBright;
            prevHealth = curHealth;
        }
        
        runnedTime += Time.deltaTime;
        
        if (hitEffect == null || hitEffect.enabled == false) {
            // The rise only reaches halfway. With fade 6 and blurDelta 0.06, blur is 0.03 at t=3.
            // The else branch then subtracts from that last value at the same slope, reaching the
            // minimum at t=6.
            if (runnedTime < maxFadeTimeAdjusted / 2) {
                currentBlur = minBlur + blurDelta * (runnedTime / maxFadeTimeAdjusted);
                currentBright = minBright + brightDelta * (runnedTime / maxFadeTimeAdjusted);
                renderer.material.SetFloat("radial_blur", currentBlur);
                renderer.material.SetFloat("radial_bright", currentBright);
            } else {
                renderer.material.SetFloat("radial_blur", currentBlur - blurDelta * ((runnedTime - (maxFadeTimeAdjusted / 2)) / maxFadeTimeAdjusted));
                renderer.material.SetFloat("radial_bright", currentBright - brightDelta * ((runnedTime - (maxFadeTimeAdjusted / 2)) / maxFadeTimeAdjusted));
            }
            // Between the end of the fade and the end of the pause, the material is held at the
            // minimum values.
            if (runnedTime > maxFadeTimeAdjusted) {
                renderer.material.SetFloat("radial_blur", minBlur);
                renderer.material.SetFloat("radial_bright", minBright);
            }
            if (runnedTime > maxFadeTimeAdjusted + pauseTime) {
                runnedTime = 0;
            }
        } else {
            // Keeping the timer at zero while the hit effect runs makes the health pulse restart
            // from the minimum once that effect disables itself.
            runnedTime = 0;
        }
		
	}
}
