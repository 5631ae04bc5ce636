/*
 * Keeps a list of timed on-screen labels and draws them on each GUI pass with Unity's
 * immediate-mode GUI. Event handlers registered in InitSystem build each label's text from the
 * event itself, from Game.LanguageMessage or from an entity's TextComponent, then pick a GUISkin,
 * compute a screen position and add a DisplayedText through ShowText. UpdateSystem counts every
 * label's Duration down by the frame time unless messages are frozen, and OnGUI drops a label
 * after the pass in which its Duration is found below zero. Skins are cached by name, and skip,
 * scene-change and cutscene-skip events clear every label at once. OnGUI also draws the level name
 * in debug mode and a label beside the mouse cursor while cursorText is set.
 */
using System;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using UnityEngine;

public class TextSystemOld : MynosSystem
{
	#region fields

	/// <summary>
	/// Floor for a label width; CalcWidth raises a skin's label.fixedWidth to this value and writes
	/// it back into the skin.
	/// </summary>
	private const float MinTextWidth = 100f;
	private const string DefaultGuiSkinName = "DefaultGuiSkin";
	/// <summary>
	/// Seconds per character that ShowText uses when it gets a non-positive duration; a
	/// 25-character text lasts 2.5 seconds.
	/// </summary>
	private const float TimePerCharacter = 0.1f;

	/// <summary>
	/// Toggled by FreezeTextMessages; while true, UpdateSystem stops counting durations down, so
	/// labels stay on screen.
	/// </summary>
	private bool freezeTextMessages;

	/// <summary>
	/// Labels drawn by OnGUI: filled by ShowText, counted down in UpdateSystem, pruned in OnGUI and
	/// cleared on skip or scene change.
	/// </summary>
	private List<DisplayedText> displayedTexts = new List<DisplayedText>();
	/// <summary>
	/// Only skins that Resources.Load actually found are stored here, so a missing name is loaded
	/// again on every lookup.
	/// </summary>
	private Dictionary<string, GUISkin> guiSkins = new Dictionary<string, GUISkin>();

	/// <summary>
	/// OnGUI compares this against string.Empty, so clearing must set it back to empty.
	/// </summary>
	private string cursorText = string.Empty;

	private Color textShadowColor = Color.black;
	/// <summary>
	/// Shadow offset in GUI pixels: positive X shifts right and negative Y shifts up, because GUI y
	/// grows downward.
	/// </summary>
	private int textShadowXOffset = 2;
	private int textShadowYOffset = -2;
	private Color textOutlineColor = Color.black;
	/// <summary>
	/// Radius in pixels of the outline ring; it also sets how many copies OnGUI draws for the
	/// outline.
	/// </summary>
	private int textOutlineBorderSize = 2;

	#endregion


	#region properties

	public int DisplayedTextsCount
	{
		get
		{
			return this.displayedTexts.Count;
		}
	}

	public int GuiSkinCount
	{
		get
		{
			return this.guiSkins.Count;
		}
	}

	/// <summary>
	/// Stored as an int in PlayerPrefs so it persists; an unset key reads as 0, which means off.
	/// Every speak handler shows nothing while this is false.
	/// </summary>
	public bool Subtitles
	{
		get
		{
			return Convert.ToBoolean(PlayerPrefs.GetInt("Subtitles"));
		}
		private set
		{
			PlayerPrefs.SetInt("Subtitles", Convert.ToInt32(value));
		}
	}
	#endregion


	#region IMynosUpdateable

	/// <summary>
	/// Mynos / IMynosUpdateable:
	/// Will be called when all graphical update functions are to be called.
	/// </summary>
	public void OnGUI()
	{
		// Expired labels are gathered and removed after the loop, because removing from a List
		// inside its foreach throws.
		List<DisplayedText> removeTexts = new List<DisplayedText>();

		foreach (DisplayedText displayedText in displayedTexts)
		{
			Rect contentRect = new Rect(displayedText.Position.x, displayedText.Position.y, displayedText.Size.x, displayedText.Size.y);

			// Shadow and outline copies are drawn before the main label so the real text lands on
			// top.
			if (Game.TextSystemCastShadows)
			{
				Rect shadowRect = new Rect(displayedText.Position.x + textShadowXOffset, displayedText.Position.y + textShadowYOffset, displayedText.Size.x, displayedText.Size.y);
				GUIStyle shadowStyle = new GUIStyle(displayedText.GuiSkin.label);
				shadowStyle.normal.textColor = textShadowColor;
				GUI.Label(shadowRect, displayedText.Text, shadowStyle);
			}

			if (Game.TextSystemOutlinedText)
			{
				// The copy count is 2^(size+1); with a border size of 2 that is 8 copies 45
				// degrees apart, each 2 pixels out along a circle.
				int outlineSteps = (int)Mathf.Pow(2, (textOutlineBorderSize + 1) );
				float outlineStep = Mathf.Deg2Rad * (360f / outlineSteps);

				Rect outlineRect = new Rect(displayedText.Position.x, displayedText.Position.y, displayedText.Size.x, displayedText.Size.y);
				GUIStyle outlineStyle = new GUIStyle(displayedText.GuiSkin.label);
				outlineStyle.normal.textColor = textOutlineColor;

				for (int i = 0; i < outlineSteps; i++)
				{
					outlineRect.x = displayedText.Position.x + textOutlineBorderSize * Mathf.Sin(outlineStep * i);
					outlineRect.y = displayedText.Position.y + textOutlineBorderSize * Mathf.Cos(outlineStep * i);
					GUI.Label(outlineRect, displayedText.Text, outlineStyle);
				}
			}

			GUI.Label(contentRect, displayedText.Text, displayedText.GuiSkin.label);

			// The check comes after drawing, so an expired label is still shown in this pass; a
			// Duration of exactly 0 stays until it goes negative.
			if (displayedText.Duration < 0f)
			{
				removeTexts.Add(displayedText);
			}
		}

		foreach (DisplayedText displayedText in removeTexts)
		{
			displayedTexts.Remove(displayedText);
		}

		if (Game.DebugMode)
		{
			DrawDebugText(new Vector2(10, 10), Application.loadedLevelName);
		}

		if (cursorText != string.Empty)
		{
			float height = 0;
			// The height comes from a plain texture or from an animated sprite's tile height; any
			// other cursor type leaves 0, so the label sits right at the mouse point.
			if (Game.CursorTexture is Texture2D)
			{
				height = (Game.CursorTexture as Texture2D).height;
			}
			else if (Game.CursorTexture is GameObject)
			{
				height = (Game.CursorTexture as GameObject).GetComponent<AnimatedSpriteComponent>().TileHeight;
			}

			// The mouse position is from LowerLeft to UpperRight like Mynos. Flip on Y and subtract the height of the cursor
			// Only use the whole height when the setting ClickWithCenterOfCursor is not activated.
			// NOTE: this only works if the cursor texture is centered

			Vector3 mousePosition = Input.mousePosition;
			// Mouse Y is measured from the bottom, so it is flipped for GUI space, then the cursor
			// height (halved when clicking with the center) pushes the label below it. With screen
			// height 600, mouse y 400 and a 32-pixel cursor, the label y is 200 + 32 = 232.
			DrawDebugText(new Vector2(mousePosition.x, Screen.height - mousePosition.y + height / (Game.ClickWithCenterOfCursor ? 2 : 1)), cursorText);
		}
	}

	/// <summary>
	/// Draws for the current GUI pass only and never enters displayedTexts, so callers must invoke
	/// it from OnGUI on every frame to keep the text visible.
	/// </summary>
	public void DrawDebugText(Vector2 position, string message)
	{
		GUISkin guiSkin = LoadGuiSkin(DefaultGuiSkinName);
		// The size is measured from the unclamped x, before CalculateTextPosition may move the
		// point back onto the screen.
		Vector2 size = CalcHeightWidth(position.x, message, guiSkin);
		position = CalculateTextPosition(position, message, guiSkin);
		Rect contentRect = new Rect(position.x, position.y, size.x, size.y);
		GUI.Label(contentRect, message, guiSkin.label);
	}

	#endregion


	#region MynosSystem

	/// <summary>
	/// SpeakTextLipSynced shares OnSpeakText, and the skippable registrations make a skipped show
	/// or speak action clear all labels, not just its own.
	/// </summary>
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);

		Game.EventManager.RegisterListener(MynosActionType.ShowText, OnShowText);
		Game.EventManager.RegisterListener(MynosActionType.ShowTextById, OnShowTextById);
		Game.EventManager.RegisterListener(MynosActionType.SpeakText, OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextLipSynced, OnSpeakText);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextById, OnSpeakTextById);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextAtPosition, OnSpeakTextAtPosition);
		Game.EventManager.RegisterListener(MynosActionType.SpeakTextByIdAtPosition, OnSpeakTextByIdAtPosition);
		Game.EventManager.RegisterListener(MynosActionType.DisplaySubtitles, OnDisplaySubtitles);
		Game.EventManager.RegisterListener(MynosActionType.SkipCutscene, OnSkipCutscene);
		Game.EventManager.RegisterListener(MynosActionType.FreezeTextMessages, OnFreezeTextMessages);
		Game.EventManager.RegisterListener(MynosActionType.ShowCursorText, OnShowCursorText);
		Game.EventManager.RegisterListener(MynosActionType.RemoveCursorText, OnRemoveCursorText);
		Game.EventManager.RegisterListener(MynosActionType.ShowBuildVersion, OnShowBuildVersion);
		Game.EventManager.RegisterListener(MynosActionType.ShowGameVersion, OnShowGameVersion);
		Game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);

		Game.EventManager.RegisterSkippable(MynosActionType.ShowText, OnSkipShowText);
		Game.EventManager.RegisterSkippable(MynosActionType.ShowTextById, OnSkipShowText);
		Game.EventManager.RegisterSkippable(MynosActionType.SpeakText, OnSkipSpeakText);
		Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextById, OnSkipSpeakText);
		Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextAtPosition, OnSkipSpeakText);
		Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextByIdAtPosition, OnSkipSpeakText);
		Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextLipSynced, OnSkipSpeakText);
	}

	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);

		if (!freezeTextMessages)
		{
			foreach (DisplayedText displayedText in displayedTexts)
			{
				// Durations are in seconds and can go below zero here; only OnGUI removes expired
				// entries.
				displayedText.Duration -= dt;
			}
		}
	}

	#endregion


	#region EventManager

	/// <summary>
	/// When Game.EqualLanguage() is true the event's literal text is shown; otherwise the text is
	/// fetched by TextId through Game.LanguageMessage.
	/// </summary>
	private void OnShowText(MynosEvent e)
	{
		if (!e.GetSkipped())
		{
			TextActionData eventData = (TextActionData)e.EventData;

			if (Game.EqualLanguage())
			{
				ShowText(eventData.Position.ToUnityVector(), eventData.Duration, eventData.Text, LoadGuiSkin(eventData.GuiSkin));
			}
			else
			{
				ShowText(eventData.Position.ToUnityVector(), eventData.Duration, Game.LanguageMessage(eventData.TextId), LoadGuiSkin(eventData.GuiSkin));
			}
		}
	}

	private void OnShowTextById(MynosEvent e)
	{
		if (!e.GetSkipped())
		{
			TextActionData eventData = (TextActionData)e.EventData;
			// The text is taken from the TextComponent of the entity named in the event rather
			// than from the event itself.
			TextComponent textComponent = Game.EntitySystem.GetMynosComponent<TextComponent>(eventData.EntityId);

			if (Game.EqualLanguage())
			{
				ShowText(eventData.Position.ToUnityVector(), eventData.Duration, textComponent.Text, LoadGuiSkin(eventData.GuiSkin));
			}
			else
			{
				ShowText(eventData.Position.ToUnityVector(), eventData.Duration, Game.LanguageMessage(textComponent.Id), LoadGuiSkin(eventData.GuiSkin));
			}
		}
	}

	/// <summary>
	/// Nothing is shown when the event was skipped or subtitles are off; the label is placed above
	/// the speaking entity.
	/// </summary>
	private void OnSpeakText(MynosEvent e)
	{
		if (!e.GetSkipped() && Subtitles)
		{
			SpeechActionData eventData = (SpeechActionData)e.EventData;

			if (Game.EqualLanguage())
			{
				SpeakText(eventData.EntityId, eventData.GuiSkin, eventData.TextMsg, eventData.Duration, eventData.SoundName);
			}
			else
			{
				SpeakText(eventData.EntityId, eventData.GuiSkin, Game.LanguageMessage(eventData.TextId), eventData.Duration, eventData.SoundName);
			}
		}
	}

	private void OnSpeakTextById(MynosEvent e)
	{
		if (!e.GetSkipped() && Subtitles)
		{
			SpeechActionData eventData = (SpeechActionData)e.EventData;
			TextComponent textComponent = Game.EntitySystem.GetMynosComponent<TextComponent>(eventData.TextEntityId);

			if (Game.EqualLanguage())
			{
				SpeakText(eventData.EntityId, eventData.GuiSkin, textComponent.Text, eventData.Duration, eventData.SoundName);
			}
			else
			{
				SpeakText(eventData.EntityId, eventData.GuiSkin, Game.LanguageMessage(textComponent.Id), eventData.Duration, eventData.SoundName);
			}
		}
	}

	private void OnSpeakTextAtPosition(MynosEvent e)
	{
		if (!e.GetSkipped() && Subtitles)
		{
			SpeechActionData eventData = (SpeechActionData)e.EventData;

			if (Game.EqualLanguage())
			{
				SpeakText(eventData.Position.ToUnityVector(), eventData.GuiSkin, eventData.TextMsg, eventData.Duration, eventData.SoundName);
			}
			else
			{
				SpeakText(eventData.Position.ToUnityVector(), eventData.GuiSkin, Game.LanguageMessage(eventData.TextId), eventData.Duration, eventData.SoundName);
			}
		}
	}

	private void OnSpeakTextByIdAtPosition(MynosEvent e)
	{
		if (!e.GetSkipped() && Subtitles)
		{
			SpeechActionData eventData = (SpeechActionData)e.EventData;
			TextComponent textComponent = Game.EntitySystem.GetMynosComponent<TextComponent>(eventData.TextEntityId);

			if (Game.EqualLanguage())
			{
				SpeakText(eventData.Position.ToUnityVector(), eventData.GuiSkin, textComponent.Text, eventData.Duration, eventData.SoundName);
			}
			else
			{
				SpeakText(eventData.Position.ToUnityVector(), eventData.GuiSkin, Game.LanguageMessage(textComponent.Id), eventData.Duration, eventData.SoundName);
			}
		}
	}

	private void OnFreezeTextMessages(MynosEvent e)
	{
		// This is a toggle, not a set, so two FreezeTextMessages events bring the timers back.
		freezeTextMessages = !freezeTextMessages;
	}

	private void OnDisplaySubtitles(MynosEvent e)
	{
		// Writes through to PlayerPrefs, so the choice survives a restart.
		Subtitles = (Boolean)e.EventData;
	}

	private void OnSkipCutscene(MynosEvent e)
	{
		displayedTexts.Clear();
	}

	private void OnShowCursorText(MynosEvent e)
	{
		cursorText = (string)e.EventData;
	}

	private void OnRemoveCursorText(MynosEvent e)
	{
		cursorText = string.Empty;
	}

	private void OnShowBuildVersion(MynosEvent e)
	{
		if (!e.GetSkipped())
		{
			TextActionData eventData = (TextActionData)e.EventData;

			VersionInfo mynosVersion = new VersionInfo();
			string version = mynosVersion.GetMynosVersion();

			ShowText(eventData.Position.ToUnityVector(), eventData.Duration, version, LoadGuiSkin(eventData.GuiSkin));
		}
	}

	private void OnShowGameVersion(MynosEvent e)
	{
		if (!e.GetSkipped())
		{
			TextActionData eventData = (TextActionData)e.EventData;

			VersionInfo gameVersion = Game.Version;
			// Builds "Major.Minor.Build", for example 1.4.27; any other fields of the version are
			// not shown.
			string version = gameVersion.Major + "." + gameVersion.Minor + "." + gameVersion.Build;

			ShowText(eventData.Position.ToUnityVector(), eventData.Duration, version, LoadGuiSkin(eventData.GuiSkin));
		}
	}

	private void OnSceneChanged(MynosEvent e)
	{
		displayedTexts.Clear();
	}

	private void OnSkipShowText(MynosEvent e)
	{
		displayedTexts.Clear();
	}

	private void OnSkipSpeakText(MynosEvent e)
	{
		displayedTexts.Clear();
	}

	#endregion


	#region Text Display Behavior

	/// <summary>
	/// A GUISkinComponent on the speaking entity wins over the skin name in the event; the named
	/// skin is used only when the component or its skin is absent.
	/// </summary>
	private void SpeakText(int entityId, string guiSkinName, string text, float duration, string soundName)
	{
		GUISkin guiSkin = null;
		GUISkinComponent guiSkinComponent = Game.EntitySystem.GetMynosComponent<GUISkinComponent>(entityId);
		if (guiSkinComponent != null && guiSkinComponent.GuiSkin != null)
		{
			guiSkin = guiSkinComponent.GuiSkin;
		}
		else
		{
			guiSkin = LoadGuiSkin(guiSkinName);
		}

		// Calculate text position according to entity position and text height.
		Vector2 position = CalculateTextPosition(entityId, text, guiSkin);

		// [ENHANCEMENT]
		// This is marked in-game as sound name, but since we do not want to add another EventData type
		// for debug of turning the text by 12 in y-axis it works fine.
		if (Game.DebugMode) 
			ShowText(new Vector2(position.x, position.y - 12), duration, soundName, guiSkin);

		// In debug mode a second label with the sound name was already queued 12 pixels higher, so
		// two labels exist for one speech.
		ShowText(position, duration, text, guiSkin);
	}

	private void SpeakText(Vector2 position, string guiSkinName, string text, float duration, string soundName)
	{
		GUISkin guiSkin = LoadGuiSkin(guiSkinName);

		// [ENHANCEMENT]
		// This is marked in-game as sound name, but since we do not want to add another EventData type
		// for debug of turning the text by 12 in y-axis it works fine.
		if (Game.DebugMode) 
			ShowText(new Vector2(position.x, position.y - 12), duration, soundName, guiSkin);

		ShowText(position, duration, text, guiSkin);
	}

	private void ShowText(Vector2 position, float duration, string content, GUISkin guiSkin)
	{
		// A zero or negative duration means the length is derived from the text instead.
		if (duration <= 0f)
		{
			duration = TimePerCharacter * content.Length;
		}

		DisplayedText displayedText = new DisplayedText();
		displayedText.Position = position;
		displayedText.Text = content;
		displayedText.Duration = duration;
		displayedText.GuiSkin = guiSkin;
		// The size is fixed at creation from position.x, so a label starting near the right edge
		// gets a narrower, taller box.
		displayedText.Size = CalcHeightWidth(position.x, content, guiSkin);

		displayedTexts.Add(displayedText);
	}

	#endregion


	#region Text Position and Style

	private GUISkin LoadGuiSkin(string guiSkinName)
	{
		GUISkin guiSkin;

		// A cache hit skips Resources.Load entirely.
		if (!guiSkins.TryGetValue(guiSkinName, out guiSkin))
		{
			guiSkin = Resources.Load(guiSkinName) as GUISkin;

			if (guiSkin != null)
			{
				guiSkins.Add(guiSkinName, guiSkin);
			}
			else
			{
				// The fallback default skin is not cached under the requested name, so the warning
				// repeats on every request for that name.
				guiSkin = Resources.Load(DefaultGuiSkinName) as GUISkin;
				Game.LogSystem.Warn(string.Format("The desired GUISkin \"{0}\" could not be found.", guiSkinName));
			}
		}

		return guiSkin;
	}

	/// <summary>
	/// Places text above an entity. Its world position is raised by its collider height, projected
	/// to the screen, centered horizontally within 10-pixel margins, and turned into a GUI y so
	/// that the bottom of the text sits at that point.
	/// </summary>
	private Vector2 CalculateTextPosition(int entityId, string content, GUISkin guiSkin)
	{
		Vector2 newPosition = new Vector2();
		GameObject entity = Game.EntitySystem.GetEntity(entityId);
		if (entity != null)
		{
			Vector3 position = entity.transform.position;

			CapsuleCollider capsuleCollider = entity.GetComponentInChildren(typeof(CapsuleCollider)) as CapsuleCollider;
			if (capsuleCollider != null)
			{
				// A capsule collider takes precedence over a box collider; with neither, the
				// entity's origin is used.
				position.y = position.y + capsuleCollider.height;
			}
			else
			{
				BoxCollider boxCollider = entity.GetComponentInChildren(typeof(BoxCollider)) as BoxCollider;
				if (boxCollider != null)
				{
					position.y = position.y + boxCollider.size.y;
				}
			}

			Vector3 screenPosition = Camera.mainCamera.WorldToScreenPoint(position);

			// Passing 10 as the x limits the width to the screen width minus 10.
			float width = CalcWidth(guiSkin, 10f);
			// With width 100 on an 800-pixel screen, a point at x 30 gives 30 - 50 < 0, so x
			// becomes 10; a point at 780 overflows the right side and gives 800 - 110 = 690.
			if (screenPosition.x - width / 2 < 0)
			{
				newPosition.x = 10;
			}
			else if (screenPosition.x + width / 2 > Screen.width)
			{
				newPosition.x = Screen.width - (width + 10);
			}
			else
			{
				newPosition.x = screenPosition.x - width / 2;
			}

			float height = CalcHeight(content, width, guiSkin);
			// Screen y counts from the bottom, so the screen height minus (point + text height) is
			// the GUI top; if that is negative it is clamped to 10. With height 600, point 500 and
			// a 40-pixel text, the top is 60.
			if ((Screen.height - (screenPosition.y + height)) < 0)
			{
				newPosition.y = 10;
			}
			else
			{
				newPosition.y = (Screen.height - (screenPosition.y + height));
			}

			return newPosition;
		}
		else
		{
			// If the entity cannot be found, the text goes to a fixed spot near the top-left.
			return new Vector2(20f, 20f);
		}
	}

	/// <summary>
	/// Moves a point so the text stays on screen. GUILayoutUtility.GetRect only works inside an
	/// OnGUI pass, which is why DrawDebugText must be called from there.
	/// </summary>
	private Vector2 CalculateTextPosition(Vector2 position, string content, GUISkin guiSkin)
	{
		GUIContent guiContent = new GUIContent(content);
		Rect rect = GUILayoutUtility.GetRect(guiContent, guiSkin.label);
		Vector2 guiContentSize = guiSkin.label.CalcSize(guiContent);
		// The measured width is replaced by an estimate of 0.6 × fontSize per character, while the
		// height stays measured; 10 characters at font size 20 give 120, so a point at x 750 on an
		// 800 screen moves to 680.
		guiContentSize.x = content.Length * guiSkin.label.fontSize * 0.6f;
		rect.x = position.x;
		rect.y = position.y;
		// A margin of zero lets the text touch the screen edges.
		float offset = 0;
		if (position.x + guiContentSize.x > Screen.width)
		{
			rect.x = Screen.width - (guiContentSize.x + offset);
		}
		else if (position.x < offset)
		{
			rect.x = offset;
		}

		if (position.y + guiContentSize.y > Screen.height)
		{
			rect.y = Screen.height - (guiContentSize.y + offset);
		}
		else if (position.y < offset)
		{
			rect.y = offset;
		}

		return new Vector2(rect.x, rect.y);
	}

	private Vector2 CalcHeightWidth(float positionX, string content, GUISkin guiSkin)
	{
		float width = CalcWidth(guiSkin, positionX);

		// Limiting the height to the width of the label in the actual GUISkin setting
		float height = CalcHeight(content, width, guiSkin);
		return new Vector2(width, height);
	}

	private float CalcHeight(string content, float width, GUISkin guiSkin)
	{
		GUIContent guiContent = new GUIContent(content);
		float minWidth;
		float maxWidth;
		guiSkin.label.CalcMinMaxWidth(guiContent, out minWidth, out maxWidth);
		// The width is clamped into the skin's min and max for this content, so wrapping never
		// uses a width narrower than the longest unbreakable part.
		float height = guiSkin.label.CalcHeight(guiContent, Mathf.Clamp(width, minWidth, maxWidth));

		return height;
	}

	/// <summary>
	/// Reads the shared skin's fixedWidth, raises it to MinTextWidth if it is smaller, and then
	/// shrinks the result to the space right of positionX. A fixed width of 300 at x 600 on an 800
	/// screen gives 200.
	/// </summary>
	private float CalcWidth(GUISkin guiSkin, float positionX)
	{
		float width = guiSkin.label.fixedWidth;
		if (width < MinTextWidth)
		{
			width = MinTextWidth;
			guiSkin.label.fixedWidth = width;
		}

		if ((Screen.width - positionX) < width)
		{
			width = (Screen.width - positionX);
		}

		return width;
	}

	#endregion


	#region DisplayedText

	/// <summary>
	/// Mutable record for one label; Position and Size are in GUI pixels and Duration is the number
	/// of seconds left.
	/// </summary>
	class DisplayedText
	{
		public string Text
		{
			get;
			set;
		}

		public float Duration
		{
			get;
			set;
		}

		public GUISkin GuiSkin
		{
			get;
			set;
		}

		public Vector2 Position
		{
			get;
			set;
		}

		public Vector2 Size
		{
			get;
			set;
		}
	}

	#endregion
}
