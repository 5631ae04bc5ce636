using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using UnityEngine;
using System.Collections.Generic;
using Zallelia.Mynos.Extensions;

/// <summary>
/// Draws timed on-screen texts (speech, text actions, version strings, cursor labels) with IMGUI.
/// Durations count down in UpdateSystem, and OnGUI removes expired texts.
/// </summary>
public class TextSystem : MynosSystem
{

    private class DisplayedText
    {
        #region Properties

        public string Text { get; set; }

        public float Duration { get; set; }

        public GUIStyle guiStyle { get; set; }

        public Vector2 Position { get; set; }

        public Vector2 Size { get; set; }

        public int EntityID { get; set; }

        public bool IdleAfterSpeakText { get; set; }

        public bool ShowAtEntityPosition { get; set; }

        #endregion
    }

    private List<DisplayedText> displayedTexts = new List<DisplayedText>();
    private Dictionary<string, GUISkin> guiSkins = new Dictionary<string, GUISkin>();
    private const string DefaultGuiSkinName = "DefaultGuiSkin";
    private const float TimePerCharacter = 0.1f;
    private bool freezeTextMessages = false;
    private bool isSceneChanging = false;
    private string cursorText = string.Empty;
    private float MinTextWidth = Screen.width;
    private Color textShadowColor = Color.black;
    private int textShadowXOffset = 2;
    private int textShadowYOffset = -2;
    private Color textOutlineColor = Color.black;
    private int textOutlineBorderSize = 2;

    public int DisplayedTextsCount
    {
        get { return displayedTexts.Count; }
    }

    public int GuiSkinCount
    {
        get { return guiSkins.Count; }
    }

    public bool Subtitles
    {
        get;
        set;
    }

    public void OnGUI()
    {
        // Unity draws GUI with a higher depth behind GUI with a lower depth. These texts therefore
        // sit under other OnGUI output, and the depth is restored to 0 at the end.
        GUI.depth = 100;

        // Nothing is drawn during a cutscene. Expired texts are not removed then either, because
        // removal only happens inside this branch.
        if(!Game.VariableSystem.GetBoolValue(ReservedVariable.CutsceneActive.ToString()))
        {
            List<DisplayedText> toRemove = new List<DisplayedText>();
            // Texts not anchored to an entity stack upward. Each non-empty one moves the next up
            // by its font size, e.g. a second 24 px text is drawn 24 px higher.
            var heightOffset = 0f;

            foreach (var text in displayedTexts)
            {
                if(!text.ShowAtEntityPosition)
                {
                    DrawDisplayedText(text, heightOffset);
                }
                else 
                {
                    DrawDisplayedText(text, 0);
                }

                if(text.Text != null && !text.Text.Equals(string.Empty) && !text.ShowAtEntityPosition)
                    heightOffset -= text.guiStyle.fontSize;

                // Removal happens after drawing, so an expired text still gets one last frame. It
                // is collected into a separate list because the list cannot change during foreach.
                if (text.Duration < 0)
                {
                    toRemove.Add(text);
                }
            }

            foreach (var text in toRemove)
            {
                displayedTexts.Remove(text);
            }

            if (Game.DebugMode)
            {
                DrawDebugText(new Vector2(10, 10), Application.loadedLevelName);
            }

            if (cursorText != string.Empty && !isSceneChanging)
            {
                CursorSystem cursorSystem = Game.SystemManager.GetSystem<CursorSystem>();
                if (cursorSystem != null)
                {
                    Vector3 position = Input.mousePosition;
                    // Input.mousePosition counts y from the bottom while GUI counts from the top,
                    // hence Screen.height - y.
                    DrawCursorText(new Vector2(position.x, Screen.height - position.y), new Vector2(cursorSystem.CursorSize, cursorSystem.CursorSize), cursorText);
                }
            }
        }

        GUI.depth = 0;
    }

    private void DrawDisplayedText(DisplayedText text, float heightoffset)
    {
        var position = new Rect(text.Position.x, text.Position.y + heightoffset, text.Size.x, text.Size.y);

        if(Game.TextSystemCastShadows)
        {
            // The shadow is drawn before the main label so the label stays on top. In GUI
            // coordinates the offset (+2, -2) means right and up.
            var shadowPosition = new Rect(text.Position.x + textShadowXOffset, text.Position.y + heightoffset + textShadowYOffset, text.Size.x, text.Size.y);
            GUIStyle shadowStyle = new GUIStyle(text.guiStyle);
            shadowStyle.normal.textColor = textShadowColor;

            GUI.Label(shadowPosition, text.Text, shadowStyle);
        }

        if (Game.TextSystemOutlinedText)
        {
            // The outline draws 2^(border+1) copies in a circle of radius textOutlineBorderSize. A
            // border of 2 gives 8 copies, 45° apart.
            int count = (int)Mathf.Pow(2,textOutlineBorderSize+1);
            float angle = Mathf.Deg2Rad * (360/(float)count);
            Rect outlinePosition = new Rect(text.Position.x, text.Position.y + heightoffset, text.Size.x, text.Size.y);
            GUIStyle outlineStyle = new GUIStyle(text.guiStyle);
            outlineStyle.normal.textColor = textOutlineColor;

            for (int i = 0; i < count; i++)
            {
                outlinePosition.x = text.Position.x + textOutlineBorderSize * Mathf.Sin(angle*(float)i);
                outlinePosition.y = text.Position.y + textOutlineBorderSize * Mathf.Cos(angle*(float)i) + heightoffset;
                GUI.Label(outlinePosition, text.Text, outlineStyle);
            }
        }

        GUI.Label(position, text.Text, text.guiStyle);
    }

    private void DrawCursorText(Vector2 position, Vector2 textureSize, string message)
    {
        GUIStyle guiStyle = new GUIStyle(LoadGuiSkin(DefaultGuiSkinName).label);
        // Font size scales from a 1080 px tall reference and is truncated. For example, 20 at 720
        // px height gives 13.
        float fontSize = guiStyle.fontSize * (Screen.height / 1080f);
        guiStyle.fontSize = (int)fontSize;
        Vector2 size = new Vector2();

        Vector2 textPosition = position;

        if(Game.ClickWithCenterOfCursor)
        {
            // With centre clicking, the text starts half a cursor left of the pointer and half a
            // cursor below it. Otherwise it starts one full cursor height below.
            textPosition += new Vector2(-textureSize.x/2f, textureSize.y/2f);
        }
        else
        {
            textPosition += new Vector2(0, textureSize.y);
        }

        size = guiStyle.CalcSize(new GUIContent(message));
        // Moves the text up by however far its bottom would run past the screen.
        textPosition.y -= Mathf.Max(textPosition.y + size.y - Screen.height, 0);

        // a and b are the semi-axes of an ellipse around the cursor. temp is the squared,
        // normalised vertical distance of the text's bottom from the cursor.
        float a = (textureSize.x + 2 * guiStyle.fontSize) / Mathf.Sqrt(2);
        float b = (textureSize.y / 2f + size.y) / Mathf.Sqrt(2);
        float temp = Mathf.Pow((position.y + (textureSize.y + fontSize) / 2 - (textPosition.y + size.y)) / b, 2);

        // Inside the ellipse, the text shifts right by the ellipse's half-width at that height so
        // it clears the cursor. If that overflows the right edge, it is mirrored to the cursor's
        // left.
        if (temp < 1)
        {
            textPosition.x += Mathf.Sqrt((1 - temp) * a * a);

            if (textPosition.x + size.x > Screen.width)
            {
                textPosition.x -= 2 * Mathf.Sqrt((1 - temp) * a * a) + (size.x - textureSize.x / 2);
            }
        }
        else
        {
            textPosition.x -= Mathf.Max(textPosition.x + size.x - Screen.width, 0);
        }

        // The text never starts left of the screen.
        textPosition.x = Mathf.Max(textPosition.x, 0);

        DisplayedText displayedText = new DisplayedText();
        displayedText.guiStyle = guiStyle;
        displayedText.Position = textPosition;
        displayedText.Size = size;
        displayedText.Text = message;

        DrawDisplayedText(displayedText, 0);
    }

    public void DrawDebugText(Vector2 position, string message)
    {
        GUIStyle guiStyle = new GUIStyle(LoadGuiSkin(DefaultGuiSkinName).label);
        float fontSize = guiStyle.fontSize * (Screen.height / 1080f);
        guiStyle.fontSize = (int)fontSize;
        Vector2 size = CalcHeightWidth(position.x, message, guiStyle);

        Rect contentRect = new Rect(position.x, position.y, size.x, size.y);

        GUI.Label(contentRect, message, guiStyle);
    }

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
        Game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnChangeScene);
        Game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);
        Game.EventManager.RegisterListener(MynosActionType.SkipCurrentDialogue, OnSkipCurrentDialogue);
        Game.EventManager.RegisterListener(MynosEventType.DialogueShowing, OnDialogueShowing);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakText, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextById, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextAtPosition, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextByIdAtPosition, OnSkipSpeakText);
        Game.EventManager.RegisterSkippable(MynosActionType.SpeakTextLipSynced, OnSkipSpeakText);


        ISettingsSystem settingsSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
        if(settingsSystem != null)
        {
            // "User" settings are used when present, otherwise the defaults. Without a settings
            // system, Subtitles stays false, so speech texts are not shown.
            MynosGameSettings userSettings = settingsSystem.GetUserSettings< MynosGameSettings >("User");
            if(userSettings == null)
            {
                userSettings = settingsSystem.GetDefaultSettings();
            }
            Subtitles = userSettings.GetShowSubtitles();
        }
    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);

        // Durations stop counting down while messages are frozen or the game is paused, so texts
        // stay visible for that time.
        if(!freezeTextMessages && !Game.Pause)
        {
            foreach (var text in displayedTexts)
            {
                text.Duration -= dt;
            }
        }
    }

    private void OnShowText(MynosEvent e)
    {
        if(!e.GetSkipped())
        {
            TextActionData data = (TextActionData)e.EventData;

            // When EqualLanguage is true, the inline text is used. Otherwise the text is looked up
            // by its TextId.
            if(Game.EqualLanguage())
            {
            ShowText( data.Position.ToUnityVector(),
                        data.Duration,
                        data.Text,
                        new GUIStyle(LoadGuiSkin(data.GuiSkin).label),
                        -1,
                        false,
                        false,
                        false);
            }
            else
            {
                ShowText( data.Position.ToUnityVector(),
                        data.Duration,
                        Game.LanguageMessage(data.TextId),
                        new GUIStyle(LoadGuiSkin(data.GuiSkin).label),
                        -1,
                        false,
                        false,
                        false);
            }
        }
    }

    private void OnShowTextById(MynosEvent e)
    {
        if(!e.GetSkipped())
        {
            TextActionData data = (TextActionData)e.EventData;

            TextComponent textComponent = Game.EntitySystem.GetMynosComponent<TextComponent>(data.EntityId);

            if(Game.EqualLanguage())
            {
            ShowText( data.Position.ToUnityVector(),
                        data.Duration,
                        textComponent.Text,
                        new GUIStyle(LoadGuiSkin(data.GuiSkin).label),
                        -1,
                        false,
                        false,
                        false);
            }
            else
            {
                ShowText( data.Position.ToUnityVector(),
                        data.Duration,
                        Game.LanguageMessage(textComponent.Id),
                        new GUIStyle(LoadGuiSkin(data.GuiSkin).label),
                        -1,
                        false,
                        false,
                        false);
            }
        }
    }

    private void OnSpeakText(MynosEvent e)
    {
        if(!e.GetSkipped() && Subtitles)
        {
            SpeechActionData data = (SpeechActionData)e.EventData;

            // The delay is added so the text stays up through it. For example, 2 s plus a 0.5 s
            // delay shows it for 2.5 s.
            float durationWithDelay = data.Duration + data.Delay;

            if(Game.EqualLanguage())
            {
            SpeakText( data.EntityId,
                        data.GuiSkin,
                        data.TextMsg,
                        durationWithDelay,
                        data.SoundName,
                        data.IdleAfterSpeech,
                        true,
                        data.ShowAtEntityPosition );
            }
            else
            {
                SpeakText( data.EntityId,
                        data.GuiSkin,
                        Game.LanguageMessage(data.TextId),
                        durationWithDelay,
                        data.SoundName,
                        data.IdleAfterSpeech,
                        true,
                        data.ShowAtEntityPosition );
            }
        }
    }

    private void OnSpeakTextById(MynosEvent e)
    {
        if(!e.GetSkipped() && Subtitles)
        {
            SpeechActionData data = (SpeechActionData)e.EventData;

            TextComponent textComponent = Game.EntitySystem.GetMynosComponent<TextComponent>(data.TextEntityId);

            float durationWithDelay = data.Duration + data.Delay;

            if(Game.EqualLanguage())
            {
            SpeakText( data.EntityId,
                        data.GuiSkin,
                        textComponent.Text,
                        durationWithDelay,
                        data.SoundName,
                        data.IdleAfterSpeech,
                        true,
                        data.ShowAtEntityPosition );
            }
            else
            {
                SpeakText( data.EntityId,
                        data.GuiSkin,
                        Game.LanguageMessage(textComponent.Id),
                        durationWithDelay,
                        data.SoundName,
                        data.IdleAfterSpeech,
                        true,
                        data.ShowAtEntityPosition );
            }
        }
    }

    private void OnSpeakTextAtPosition(MynosEvent e)
    {
        if (!e.GetSkipped() && Subtitles)
        {
            SpeechActionData data = (SpeechActionData)e.EventData;

            float durationWithDelay = data.Duration + data.Delay;

            if(Game.EqualLanguage())
            {
            SpeakText( data.Position.ToUnityVector(),
                        data.GuiSkin,
                        data.TextMsg,
                        durationWithDelay,
                        data.SoundName,
                        -1,
                        false,
                        false,
                        false );
            }
            else
            {
                SpeakText( data.Position.ToUnityVector(),
                        data.GuiSkin,
                        Game.LanguageMessage(data.TextId),
                        durationWithDelay,
                        data.SoundName,
                        -1,
                        false,
                        false,
                        false );
            }
        }
    }

    private void OnSpeakTextByIdAtPosition(MynosEvent e)
    {
        if (!e.GetSkipped() && Subtitles)
        {
            SpeechActionData data = (SpeechActionData)e.EventData;

            TextComponent textComponent = Game.EntitySystem.GetMynosComponent<TextComponent>(data.TextEntityId);

            float durationWithDelay = data.Duration + data.Delay;

            if(Game.EqualLanguage())
            {
            SpeakText( data.Position.ToUnityVector(),
                        data.GuiSkin,
                        textComponent.Text,
                        durationWithDelay,
                        data.SoundName,
                        -1,
                        false,
                        false,
                        false );
            }
            else
            {
                SpeakText( data.Position.ToUnityVector(),
                        data.GuiSkin,
                        Game.LanguageMessage(textComponent.Id),
                        durationWithDelay,
                        data.SoundName,
                        -1,
                        false,
                        false,
                        false );
            }
        }
    }

    private void OnFreezeTextMessages(MynosEvent e)
    {
        // Toggles: each FreezeTextMessages event flips the state.
        freezeTextMessages = !freezeTextMessages;
    }

    private void OnDisplaySubtitles(MynosEvent e)
    {
        Subtitles = (bool)e.EventData;
    }

    private void OnSkipCutscene(MynosEvent e)
    {
        abortAndDeleteTexts();
    }
    
    private void OnShowCursorText(MynosEvent e)
    {
        cursorText = (string)e.EventData;

        if(!Game.ShowLocaTextIds)
        {
            // Unless ShowLocaTextIds is set, only the part before the first '{' or '_' is shown.
            // For example, "Door_12" becomes "Door".
            string[] texttables = cursorText.Split(new char[] {'{', '_'});
            cursorText = texttables[0];
        }
    }
    
    private void OnRemoveCursorText(MynosEvent e)
    {
        cursorText = string.Empty;
    }
    
    private void OnShowBuildVersion(MynosEvent e)
    {
        if(!e.GetSkipped())
        {
            TextActionData data = (TextActionData)e.EventData;
            VersionInfo versionInfo = new VersionInfo();
            string mynosVersion = versionInfo.GetMynosVersion();

            ShowText(data.Position.ToUnityVector(),
                     data.Duration,
                     mynosVersion,
                     new GUIStyle(LoadGuiSkin(data.GuiSkin).label),
                     -1,
                     false,
                     false,
                     false);
        }
    }
    
    private void OnShowGameVersion(MynosEvent e)
    {
        if(!e.GetSkipped())
        {
            TextActionData data = (TextActionData)e.EventData;
            VersionInfo version = Game.Version;
            string gameVersion = version.Major + "." + version.Minor + "." + version.Build;

            ShowText(data.Position.ToUnityVector(),
                     data.Duration,
                     gameVersion,
                     new GUIStyle(LoadGuiSkin(data.GuiSkin).label),
                     -1,
                     false,
                     false,
                     false);
        }
    }

    private void OnChangeScene(MynosEvent e)
    {
        isSceneChanging = true;
    }

    private void OnSceneChanged(MynosEvent e)
    {
        isSceneChanging = false;
        // Queues a SpeakTextStopped event for every text before clearing the list.
        abortAndDeleteTexts();
    }

    private void OnSkipCurrentDialogue(MynosEvent e)
    {
        displayedTexts.Clear();
    }

    private void OnDialogueShowing(MynosEvent e)
    {
        bool dialogueStarts = (bool)e.EventData;

        // Only the start of a dialogue clears texts; its end leaves them as they are.
        if (dialogueStarts)
            displayedTexts.Clear();
    }

    private void OnSkipShowText(MynosEvent e)
    {
        TextActionData data = (TextActionData)e.EventData;

        DisplayedText textToRemove = null;

        foreach (DisplayedText text in displayedTexts)
        {
            if (text.EntityID == data.EntityId && data.Text.Equals(text.Text))
            {
                textToRemove = text;
                break;
            }
        }

        displayedTexts.Remove(textToRemove);
    }

    private void OnSkipSpeakText(MynosEvent e)
    {
        displayedTexts.Clear();

        SpeechActionData eventData = (SpeechActionData)e.EventData;

        DisplayedText textToRemove = null;

        foreach (DisplayedText text in displayedTexts)
        {
            if (text.EntityID == eventData.EntityId && eventData.TextMsg.Equals(text.Text))
            {
                textToRemove = text;
                break;
            }
        }

        displayedTexts.Remove(textToRemove);
    }

    private void abortAndDeleteTexts()
    {
        foreach (var text in displayedTexts)
        {
            IntBoolData eventData = new IntBoolData();
            eventData.Int = text.EntityID;
            eventData.Bool = text.IdleAfterSpeakText;
            
            // One event per text carries its entity id and idle flag.
            Game.EventManager.QueueEvent(MynosEventType.SpeakTextStopped, eventData, "TextSystem.OnGUI");
        }

        displayedTexts.Clear();
    }

    private void OnDisableItemText(MynosEvent e)
    {
        TextComponent[] itemArray = FindObjectsOfType(typeof(TextComponent)) as TextComponent[];
        foreach(TextComponent comp in itemArray)
        {
            GameObject item = comp.gameObject;
            item.GetComponent<TextComponent>().enabled = false;
        }
    }

    private void OnEnableItemText(MynosEvent e)
    {
        TextComponent[] itemArray = FindObjectsOfType(typeof(TextComponent)) as TextComponent[];
        foreach(TextComponent comp in itemArray)
        {
            GameObject item = comp.gameObject;
            item.GetComponent<TextComponent>().enabled = true;
        }
    }

    private void SpeakText(int entityId, string guiSkinName, string text, float duration, string soundName, bool idleAfterSpeakText, bool autoPositioned, bool showAtEntity)
    {
        GUISkin guiSkin = null;
        // A GUISkinComponent on the entity takes precedence over the named skin.
        GUISkinComponent guiSkinComponent = Game.EntitySystem.GetMynosComponent<GUISkinComponent>(entityId);

        if (guiSkinComponent != null && guiSkinComponent.GuiSkin != null)
        {
            guiSkin = guiSkinComponent.GuiSkin;
        }
        else
        {
            guiSkin = LoadGuiSkin(guiSkinName);
        }

        // Speech is anchored at the horizontal centre, 90 % down the screen. At 1920×1080 this is
        // (960, 972). Screen.width / 2 is integer division.
        Vector2 position = new Vector2(Screen.width / 2, Screen.height * 0.9f);

        if (Game.DebugMode)
        {
            // Debug mode also shows the sound name one line below the speech.
            ShowText(new Vector2(position.x, position.y + guiSkin.label.lineHeight), duration, soundName, new GUIStyle(guiSkin.label), entityId, idleAfterSpeakText, autoPositioned, showAtEntity);
        }

        ShowText(position, duration, text, new GUIStyle(guiSkin.label), entityId, idleAfterSpeakText, autoPositioned, showAtEntity);
    }

    private void SpeakText(Vector2 position, string guiSkinName, string text, float duration, string soundName, int entityID, bool idleAfterSpeakText, bool autoPositioned, bool showAtEntity)
    {
        GUIStyle guiStyle = new GUIStyle(LoadGuiSkin(guiSkinName).label);

        if (Game.DebugMode)
        {
            ShowText(new Vector2(position.x, position.y + guiStyle.lineHeight), duration, soundName, new GUIStyle(guiStyle), entityID, idleAfterSpeakText, autoPositioned, showAtEntity);
        }

        ShowText(position, duration, text, guiStyle, entityID, idleAfterSpeakText, autoPositioned, showAtEntity);
    }

    private void ShowText(Vector2 position, float duration, string content, GUIStyle guiStyle, int entityID, bool idleAfterSpeakText, bool autoPositioned, bool showAtEntity)
    {
        // Turns a literal backslash-n from data into a real line break.
        content = content.Replace("\\n", "\n");

        if (duration <= 0f)
        {
            // A zero or negative duration is derived from the length at 0.1 s per character, e.g.
            // 30 characters give 3 s. The length is counted before localisation ids are stripped.
            duration = TimePerCharacter * content.Length;
        }

        DisplayedText text = new DisplayedText();
        text.Text = content;
        text.Duration = duration;
        text.guiStyle = guiStyle;
        text.Position = position;
        text.EntityID = entityID;
        text.IdleAfterSpeakText = idleAfterSpeakText;
        text.ShowAtEntityPosition = showAtEntity;

        float fontSize = guiStyle.fontSize * (Screen.height / 1080f);
        // This changes the passed style itself, so callers hand in a fresh GUIStyle copy.
        text.guiStyle.fontSize = (int)fontSize;
        text.Size = CalcHeightWidth(position.x, content, text.guiStyle);

        // The line count is the wrapped height divided by the line height. It decides the
        // anchoring below.
        int lines = (int)( text.Size.y / text.guiStyle.lineHeight );

        if(showAtEntity)
        {
            text.Position = CalculateTextPosition( entityID, content, guiStyle, lines );
        }
        else if(lines > 1)
        {
            // Multi-line text is centred on the anchor on both axes.
            Vector2 bottomcenter = new Vector2(text.Position.x-(text.Size.x)/2, text.Position.y-(text.Size.y)/2);
            text.Position = bottomcenter;
        }
        else
        {
            // Single-line text is centred horizontally, with its top at the anchor.
            Vector2 topCenter = new Vector2(text.Position.x-(text.Size.x)/2 + 0.5f, text.Position.y);
            text.Position = topCenter;
        }

        // Ids are stripped after the size is computed, so the size is measured on the full string.
        if(!Game.ShowLocaTextIds)
        {
            string[] texttables = content.Split(new char[] {'{', '_'});
            text.Text = texttables[0];
        }
        
        displayedTexts.Add(text);
    }

    private GUISkin LoadGuiSkin(string guiSkinName)
    {
        GUISkin guiSkin;

        if (!guiSkins.TryGetValue(guiSkinName, out guiSkin))
        {
            // Only skins that are found get cached. A missing name reloads the default and warns
            // on every call.
            guiSkin = (GUISkin)Resources.Load(guiSkinName);

            if (guiSkin != null)
            {
                guiSkins.Add(guiSkinName, guiSkin);
            }
            else
            {
                guiSkin = (GUISkin)Resources.Load(DefaultGuiSkinName);
                Game.LogSystem.Warn(string.Format("The desired GUISkin \"{0}\" could not be found.", guiSkinName));
            }
        }

        return guiSkin;
    }

    /// <summary>
    /// Places text above an entity. The y position is raised by the height of the first capsule
    /// collider, or failing that the first box collider. Without an entity the text goes to (20,
    /// 20).
    /// </summary>
    private Vector2 CalculateTextPosition(int entityId, string content, GUIStyle guiStyle, int lineCount)
    {
        Vector2 position = new Vector2();

        GameObject entity = Game.EntitySystem.GetEntity(entityId);
        if (entity != null)
        {
            Vector3 entityPosition = entity.transform.position;

            CapsuleCollider capsuleCollider = entity.GetComponentInChildren<CapsuleCollider>();
            if (capsuleCollider != null)
            {
                entityPosition.y = entityPosition.y + capsuleCollider.height;
            }
            else
            {
                BoxCollider boxCollider = entity.GetComponentInChildren<BoxCollider>();
                if (boxCollider != null)
                {
                    entityPosition.y = entityPosition.y + boxCollider.size.y;
                }
            }

            // The viewport is in pixels: the main camera's normalised rect scaled by the screen
            // size.
            Vector2 cameraViewport = new Vector2(Camera.main.rect.width * Screen.width, Camera.main.rect.height * Screen.height);

            Vector3 estimatedScreenPosition = Camera.mainCamera.WorldToScreenPoint(entityPosition);

            Vector2 estimatedTextSize = guiStyle.CalcSize(new GUIContent(content));

            // Text that would cross the left edge is pinned at x = 10. Text crossing the right
            // edge is shifted left.
            if (estimatedScreenPosition.x - estimatedTextSize.x / 2 < 0)
            {
                position.x = 10;
            }
            else if (estimatedScreenPosition.x + estimatedTextSize.x / 2 > cameraViewport.x)
            {
                position.x = estimatedScreenPosition.x - (estimatedTextSize.x + (estimatedScreenPosition.x - cameraViewport.x));
            }
            else
            {
                position.x = estimatedScreenPosition.x - estimatedTextSize.x / 2;
            }

            // WorldToScreenPoint measures y from the bottom. Subtracting from the viewport height
            // gives GUI y with the text's bottom at the entity's top. If that is above the screen,
            // the text is pinned at y = 10.
            if (cameraViewport.y - (estimatedScreenPosition.y + estimatedTextSize.y) < 0)
            {
                position.y = 10;
            }
            else
            {
                position.y = cameraViewport.y - (estimatedScreenPosition.y + estimatedTextSize.y);
            }

            return position;
        }
        else
        {
            return new Vector2(20, 20);
        }
    }

    private Vector2 CalcHeightWidth(float positionX, string content, GUIStyle guiStyle)
    {
        float textWidth = CalcWidth( guiStyle, positionX );
        float textHeight = CalcHeight( content, textWidth, guiStyle );

        return new Vector2( textWidth, textHeight );
    }

    private float CalcHeight(string content, float width, GUIStyle guiStyle)
    {
        GUIContent guiContent = new GUIContent(content);

        float minWidth;
        float maxWidth;

        guiStyle.CalcMinMaxWidth( guiContent, out minWidth, out maxWidth );

        // The wrap width is clamped to the content's own min/max width before measuring the
        // height.
        float height = guiStyle.CalcHeight( guiContent, Mathf.Clamp(width, minWidth, maxWidth) );

        return height;
    }

    private float CalcWidth(GUIStyle guiStyle, float positionX)
    {
        // The width is at least MinTextWidth (the screen width when the system was created) and at
        // most the space left to the right edge. It is written into fixedWidth so the label wraps
        // at that width.
        float result = guiStyle.fixedWidth;

        if (result < MinTextWidth)
        {
            result = MinTextWidth;
            guiStyle.fixedWidth = result;
        }

        if (Screen.width - positionX < result)
        {
            result = Screen.width - positionX;
            guiStyle.fixedWidth = result;
        }

        return result;
    }
}
