/*
 * Builds legacy Unity GUI game objects in code: a textured element, a text element, and composites
 * made from them (a button, a combo box and a dialog box). Each composite calls CreateTexture and
 * CreateText for its visual parts, parents them under a root object and adds a behaviour script
 * such as GuiButton or GuiComboBox. GuiButton and GuiComboBox search for the child names set here
 * ("ButtonTexture", "ButtonToViewOptions") in their Start methods, so renaming them breaks those
 * scripts. Every object created here goes on the "UI" layer, and every GuiTextureHelper and
 * GuiTextHelper added here has saveDataToFile turned off.
 */
using UnityEngine;

/// <summary>
///  Factory for gui game objects
/// </summary>
public class AlcatrazGuiCreator
{ 
	/// <summary>
	/// Create a gui game object with a texture
	/// </summary>
	public static GameObject CreateTexture(float xPos, float yPos, float depth, bool xPosAbsolute, bool yPosAbsolute, 
		bool xPosConstantToHeight, float xResolution, float yResolution, 
		float heightInScreenPercent, Texture texture)
	{
		GameObject myGameObject = new GameObject();
		
		myGameObject.AddComponent<GUITexture>();
		myGameObject.guiTexture.texture = texture;
		myGameObject.layer = LayerMask.NameToLayer("UI");
	
		GuiTextureHelper guiTexture = myGameObject.AddComponent<GuiTextureHelper>();
		
		// Position, depth and sizing values are only stored on GuiTextureHelper. This method
		// computes no layout itself, so placement is left to the helper.
		guiTexture.xPosInScreenPercent = xPos;
		guiTexture.yPosInScreenPercent = yPos;
		
		guiTexture.xPosAbsolute = xPosAbsolute;
		guiTexture.yPosAbsolute = yPosAbsolute;

		guiTexture.depth = depth;

		guiTexture.xPosConstantToHeight = xPosConstantToHeight;

		guiTexture.xResolution = xResolution;
		guiTexture.yResolution = yResolution;

		guiTexture.heightInSceenPercent = heightInScreenPercent;

		// Alignment is forced to left/bottom for every texture. Callers that need another
		// alignment change it on the returned object, as CreateComboBox does for text alignment.
		guiTexture.alignmentX = GuiElementAlignmentX.left;
		guiTexture.alignmentY = GuiElementAlignmentY.bottom;

		guiTexture.saveDataToFile = false; 
            
		return myGameObject;
	}

    /// <summary>
    /// Creates a GUIText element. Its size is given as a target font size relative to a base
    /// vertical resolution rather than as a texture height. As with CreateTexture, the values are
    /// only stored on GuiTextHelper, but alignment is left at the helper's default instead of being
    /// forced.
    /// </summary>
    public static GameObject CreateText(float xPos, float yPos, float depth, bool xPosAbsolute, bool yPosAbsolute,
        bool xPosConstantToHeight, float fontSizeToAchieve, float baseYResolution, string text)
	{
		GameObject myGameObject = new GameObject();
		
		myGameObject.AddComponent<GUIText>();
		myGameObject.guiText.text = text;
		myGameObject.layer = LayerMask.NameToLayer("UI");

		GuiTextHelper guiText = myGameObject.AddComponent<GuiTextHelper>();
		
		guiText.xPosInScreenPercent = xPos;
		guiText.yPosInScreenPercent = yPos;
		
		guiText.xPosAbsolute = xPosAbsolute;
		guiText.yPosAbsolute = yPosAbsolute;

		guiText.depth = depth;

		guiText.xPosConstantToHeight = xPosConstantToHeight;
		
		guiText.fontSizeToAchive = fontSizeToAchieve;
		guiText.baseYResolution = baseYResolution;

        guiText.saveDataToFile = false; 
            
		return myGameObject;
	}
    /// <summary>
    /// Create a gui button game object with a texture and text that works like a button
    /// </summary>
	public static GameObject CreateButton(float xPos, float yPos, float depth, bool xPosAbsolute, bool yPosAbsolute,
		bool xPosConstantToHeight, float xResolution, float yResolution,
		float heightInScreenPercent, float fontSizeToAchieve, float baseYResolution, float xTextPadding, float yTextPadding, string text,
		Texture inactiveTexture, Texture hoverTexture, Texture activeTexture)
	{
		// The root carries only GuiButton and no visual component. The visible texture and the
		// text are two children, and GuiButton finds the texture child by name in Start.
		GameObject myGameObject = new GameObject();
		myGameObject.layer = LayerMask.NameToLayer("UI");

        GuiButton guiButton = myGameObject.AddComponent<GuiButton>();
        // (0,0,1,1) is the default click correction, and the overload taking clickRectCorrection
        // overwrites it. GuiButton copies this value to the texture child once in Start, so
        // changing it after Start does not reach the texture.
        guiButton.clickRectCorrection = new Rect(0,0,1,1);
        guiButton.inactiveTexture = inactiveTexture;
        guiButton.hoverTexture = hoverTexture;
        guiButton.activeTexture = activeTexture;

        // The texture child starts with inactiveTexture. GuiButton.Update swaps in hoverTexture
        // and activeTexture later.
        GameObject texture = AlcatrazGuiCreator.CreateTexture(xPos, yPos, depth, xPosAbsolute, yPosAbsolute,
            xPosConstantToHeight, xResolution, yResolution, heightInScreenPercent,
            inactiveTexture);

        texture.transform.parent = myGameObject.transform;
        // This name must stay "ButtonTexture", because GuiButton.Start looks up the child by this
        // exact name.
        texture.name = "ButtonTexture";


         // The text is offset by the padding in the same units as the position and given a depth
         // 0.01 above the texture. For example, a button at (10, 20) with padding (14, 4.7) gets
         // its text at (24, 24.7).
         GameObject t = AlcatrazGuiCreator.CreateText(xPos + xTextPadding, yPos + yTextPadding, depth + 0.01f, xPosAbsolute, yPosAbsolute,
            xPosConstantToHeight, fontSizeToAchieve, baseYResolution, text);

        t.transform.parent = myGameObject.transform;
        t.name = "ButttonText";

		return myGameObject;
	}

	/// <summary>
	/// Does the same as the overload above, then replaces the default (0,0,1,1) click correction on
	/// the GuiButton. This takes effect because GuiButton.Start, which copies the rect to the
	/// texture, has not run yet when this returns.
	/// </summary>
	public static GameObject CreateButton(float xPos, float yPos, float depth, bool xPosAbsolute, bool yPosAbsolute,
		bool xPosConstantToHeight, float xResolution, float yResolution,
		float heightInScreenPercent, float fontSizeToAchieve, float baseYResolution, float xTextPadding, float yTextPadding,
        string text,
		Texture inactiveTexture, Texture hoverTexture, Texture activeTexture, Rect clickRectCorrection)
	{
		GameObject myGameObject = CreateButton(xPos, yPos, depth, xPosAbsolute, yPosAbsolute,
		                                    xPosConstantToHeight, xResolution, yResolution,
		                                    heightInScreenPercent, fontSizeToAchieve, baseYResolution,
		                                       xTextPadding, yTextPadding,
		                                    text,
		                                    inactiveTexture, hoverTexture, activeTexture);

		myGameObject.GetComponent<GuiButton>().clickRectCorrection = clickRectCorrection;

		return myGameObject;
	}

	/// <summary>
	/// Builds the closed combo box. The main texture becomes the root with GuiComboBox attached,
	/// and a drop-down button of the same size with empty text is laid over it at depth + 0.01. The
	/// option list is not built here; GuiComboBox.Start builds it later from the heights, textures
	/// and options stored below. options must be non-null, because GuiComboBox.Start reads its
	/// length.
	/// </summary>
	public static GameObject CreateComboBox(float xPos, float yPos, float depth, bool xPosAbsolute, bool yPosAbsolute,
	                                        bool xPosConstantToHeight, float xResolution, float yResolution,
	                                        float heightInScreenPercent, Texture mainTexture,
	                                        float optionsTopBorderHeight,
	                                        float optionsCenterHeight,
	                                        float optionsBottomBorderHeight,
	                                        Texture optionsTopBorderTexture, 
	                                        Texture optionsCenterTexture,
	                                        Texture optionsCenterTextureHover,
				                            Texture optionsCenterTextureActive,
	                                        Texture optionsBottomTexture,
	                                        string[] options,
	                                        float fontSize,
	                                        Texture buttonNormalTexture, Texture buttonHoverTexture, Texture buttonActiveTexture
	                                        )
	{
		GameObject comboBox = AlcatrazGuiCreator.CreateTexture(xPos, yPos, depth, xPosAbsolute, yPosAbsolute, 
		                                        xPosConstantToHeight, xResolution, yResolution, 
		                                        heightInScreenPercent, mainTexture);
		
		comboBox.name = "ComboBox";
		
		GuiComboBox comboBoxScript = comboBox.AddComponent<GuiComboBox>();
		
		comboBoxScript.topBorderHeight = optionsTopBorderHeight;
		comboBoxScript.centerPartHeight = optionsCenterHeight;
		comboBoxScript.bottomBorderHeight = optionsBottomBorderHeight;
		
		comboBoxScript.borderTopTexture = optionsTopBorderTexture;
		comboBoxScript.centerPartTexture = optionsCenterTexture;
		comboBoxScript.centerPartTextureHover = optionsCenterTextureHover;
		comboBoxScript.centerPartTextureActive = optionsCenterTextureActive;
		comboBoxScript.borderBottomTexture = optionsBottomTexture;
		
		comboBoxScript.options = options;
		
		//create the drop down button
		
		GameObject button = AlcatrazGuiCreator.CreateButton(xPos, yPos, depth + 0.01f, xPosAbsolute, yPosAbsolute, 
		                                                       xPosConstantToHeight, xResolution, yResolution,
		                                                       heightInScreenPercent, fontSize, 1200, 14, 4.7f, string.Empty, buttonNormalTexture, buttonHoverTexture, buttonActiveTexture);
		
		// GuiComboBox looks for the name "ButtonToViewOptions", and this button's text child is
		// what displays the chosen option. The base resolution 1200 and padding (14, 4.7) match
		// the values GuiComboBox.BuildFrame uses for its option buttons.
		button.name = "ButtonToViewOptions";
		button.transform.parent = comboBox.transform;
		
		// Centres the chosen-option text horizontally, since CreateText leaves alignment at the
		// helper's default.
		button.GetComponentInChildren<GuiTextHelper>().alignmentX = GuiElementAlignmentX.center;
		
		GuiButton buttonScript = button.GetComponent<GuiButton>();
		// With depthSensitive set, GuiButton.Update takes hover from GuiTextureManager's currently
		// hovered texture instead of the texture's own hit test.
		buttonScript.depthSensitive = true;
		
		return comboBox;

	}

	/// <summary>
	/// Uses a fixed 16 by 9 resolution pair for every part. The background is placed at depth 50
	/// with both position flags off. Both buttons are at depth 51 with xPosAbsolute and
	/// xPosConstantToHeight set, have empty text, and are parented to the background, so
	/// deactivating or destroying the background takes them along.
	/// </summary>
	public static GameObject CreateDialogBox(float xPosBackground, float yPosBackground, float heightInScreenPercentBackground, Texture background,
                                             float xPosOk, float yPosOk, float heightInScreenPercentOk, Texture okInactive, Texture okHover, Texture okActive, GuiButton.clickAction actionOK,
	                                         float xPosCancel, float yPosCancel, float heightInScreenPercentCancel, Texture cancelInactive, Texture cancelHover, Texture cancelActive, GuiButton.clickAction actionCancel)
	{
		float fixedXResolution = 16f;
		float fixedYResolution = 9f;

		GameObject dialogbox = AlcatrazGuiCreator.CreateTexture(xPosBackground, yPosBackground, 50, false, false, false, fixedXResolution, fixedYResolution, heightInScreenPercentBackground,
		    background);
		
		dialogbox.name = "Dialog_Background";

		GameObject okButton = AlcatrazGuiCreator.CreateButton(xPosOk, yPosOk, 51, true, false, true, fixedXResolution, fixedYResolution, heightInScreenPercentOk, 1, 1, 0,0,string.Empty, 
		                                                        okInactive, okHover, okActive);
		
		okButton.transform.parent = dialogbox.transform;
		
		okButton.name = "Dialog_Ok_Button";

		// The OK and Cancel callbacks are the buttons' only click actions. GuiButton logs an error
		// on click if the one given is null.
		okButton.GetComponent<GuiButton>().SetOnClickAction(actionOK);

		GameObject cancelButton = AlcatrazGuiCreator.CreateButton(xPosCancel, yPosCancel, 51, true, false, true, fixedXResolution, fixedYResolution, heightInScreenPercentCancel, 1, 1, 0,0, string.Empty,
		                                                          cancelInactive, cancelHover, cancelActive);
		
		cancelButton.name = "Dialog_Cancel_Button";
		cancelButton.transform.parent = dialogbox.transform;
		
		cancelButton.GetComponent<GuiButton>().SetOnClickAction(actionCancel);

		return dialogbox;
	}
}
