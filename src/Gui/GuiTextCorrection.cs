/*
 * Localizes a GUIText once at start, then each frame scales its font size with screen height and
 * sets its horizontal viewport position so a layout made for a base resolution stays centred on
 * wider or narrower screens.
 */
using UnityEngine;

public class GuiTextCorrection : MonoBehaviour
{
    public float baseXPosition;

    public float baseFontSize = 12;
    public float baseResolutionY = 800;
    public float baseAspectRatio = 16.0f/9.0f;

    void Start()
    {
        var mynosGame = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
        TextComponent text = gameObject.GetComponent (typeof(TextComponent)) as TextComponent;

		if(text != null) {
            guiText.text = text.Text;

            if (!mynosGame.EqualLanguage())
            {
                guiText.text = mynosGame.LanguageMessage(text.Id);
            }
		}

        if (!mynosGame.ShowLocaTextIds)
        {
            // Keeps only the text before the first '{' or '_'.
            guiText.text = guiText.text.Split('{','_')[0];
        }
	}
	
	void Update ()
    {
        guiText.fontSize = Mathf.RoundToInt(baseFontSize * (Screen.height / baseResolutionY));

        float resX = baseResolutionY * baseAspectRatio;
		// With height 800 at 16:9, resX is 1422.2; a baseXPosition of 0.5 then lands at 0.5 for
		// any screen width.
		float curX = resX * baseXPosition + (Screen.width - resX) * 0.5f;

		curX /= (float) Screen.width;

        transform.position = new Vector3(curX, transform.position.y, transform.position.z);
	}
}
