/*
 * Puts the GamePrefab MynosGame's version into this GUIText, and refills it each frame the text is
 * null or empty.
 */
using UnityEngine;

public class TextToVersionHelper : MonoBehaviour {
    private MynosGame game;

    public void Start() {
        game = GameObject.Find("GamePrefab").GetComponent<MynosGame>();
        guiText.text = game.Version.ToString();
    }
    
    public void Update() {
        if(guiText.text == null || guiText.text.Equals(string.Empty)) {
            guiText.text = game.Version.ToString();
        }
    }
}
