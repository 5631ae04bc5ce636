/*
 * While the user settings report Alcatraz mode, this puts an OldFilm_Add effect onto one chosen
 * camera and copies this component's values into it. It falls back to the default settings when
 * the user has none. Otherwise it strips OldFilm_Add from every camera. Each LateUpdate re-reads
 * the settings and picks the camera again, so a change in mode takes effect at runtime.
 */
using UnityEngine;

public class FilmShaderAdder : MonoBehaviour {

    public Color tintColor = Color.white;
    public float randomSmoothSpeed = 2.5f;
    public float RandomValue = 0.5f;
    public float RandomTime = 0.5f;
    public float NoiseValue = 0.025f;
    public float ScratchValue = 0.3f;
    public float SepiaValue = 0.5f;
    public float OuterVignetting = 0.9f;
    public float InnerVignetting = 0.6f;
	public float OriginalValue;
	
    private bool isOn = true;
    private Camera currentCam;
    private ISettingsSystem settingsSystem;

    private void RemoveShaderScript()
    {
        var possibleShaderHosts = FindObjectsOfType(typeof(Camera));

        foreach (var psh in possibleShaderHosts)
        {
            var cam = psh as Camera;
            if (cam.gameObject.GetComponent(typeof(OldFilm_Add)) != null)
                Destroy(cam.gameObject.GetComponent<OldFilm_Add>());
        }
    }

    private void LateUpdate()
    {
        // The settings system is looked up lazily because MynosGame may not exist yet. Until it is
        // found, the effect is treated as off.
        if (settingsSystem == null)
        {
            System.Object objectMynosGame = FindObjectOfType(typeof(MynosGame));
            if (objectMynosGame != null)
                settingsSystem = ((MynosGame)objectMynosGame).SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
        }

        if (settingsSystem != null)
        {

            MynosGameSettings settings = settingsSystem.GetUserSettings<MynosGameSettings>("User");
            if (settings == null)
                settings = settingsSystem.GetDefaultSettings();

            if (settings.GetAlcatrazMode())
            {
                isOn = true;
                var possibleShaderHosts = FindObjectsOfType(typeof(Camera));
                Camera fg = null;

                // An orthographic camera whose name contains fg is taken over anything else.
                // Failing that, a perspective camera whose name lacks reflection and click is
                // used. Later matches of the same kind replace earlier ones.
                foreach (var psh in possibleShaderHosts)
                {
                    var cam = psh as Camera;
                    if (cam.isOrthoGraphic && cam.gameObject.name.ToLower().Contains("fg"))
                    {
                        fg = cam;
                    }
                    else
                        if (!cam.isOrthoGraphic && !cam.gameObject.name.ToLower().Contains("reflection")
                                                && !cam.gameObject.name.ToLower().Contains("click"))
                    {
                        if (fg == null || !fg.isOrthoGraphic)
                            fg = cam;
                    }
                }
                // currentCam stops the same camera from being set up again each frame. The
                // component check avoids adding a duplicate to a camera that already has one.
                if (fg != null && fg != currentCam && fg.gameObject.GetComponent(typeof(OldFilm_Add)) == null)
                {
                    var newFilmShader = fg.gameObject.AddComponent<OldFilm_Add>();
                    newFilmShader.tintColor = tintColor;
                    newFilmShader.randomSmoothSpeed = randomSmoothSpeed;
                    newFilmShader.RandomValue = RandomValue;
                    newFilmShader.RandomTime = RandomTime;
                    newFilmShader.NoiseValue = NoiseValue;
                    newFilmShader.ScratchValue = ScratchValue;
                    newFilmShader.SepiaValue = SepiaValue;
                    newFilmShader.OuterVignetting = OuterVignetting;
                    newFilmShader.InnerVignetting = InnerVignetting;
					newFilmShader.OriginalValue = OriginalValue;
                    currentCam = fg;
                }
                // Returning here skips the removal below, which runs only when the settings system
                // is missing or the mode is off.
                return;
            }
        }

        // While off, this scans all cameras every frame.
        isOn = false;
        RemoveShaderScript();
        currentCam = null;
    }

}
