/*
 * Shows the slider's value as a whole percentage, padded on the left to the width of three digits.
 */
using UnityEngine;

public class SliderValueText : MonoBehaviour
{
	public GuiSlider sliderToGetValueFrom;

	// Use this for initialization
	void Start ()
	{
		if(this.GetComponent<GUIText>() == null)
			this.gameObject.AddComponent<GUIText>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		float value = sliderToGetValueFrom.sliderValue;
		value *= 100;
		string prefix = string.Empty;
		string newValueAsString = string.Empty + (int)value;
		// Adds two spaces for each missing digit; for example, 0.5 gives "50", which gets two
		// spaces.
		for (int i = 3-newValueAsString.Length; i > 0; i--) {
			prefix += "  ";
		}
		
		guiText.text = prefix + newValueAsString;

	
	}
}
