/*
 * Places and sizes a GUIText. Start adds the GUIText if needed, zeroes the scale, subscribes to
 * LanguageChanged on the game component and loads the text. UpdateText picks the localized string
 * through a TextComponent. Each Update places the text, re-wraps it when maxAreaWidth has changed,
 * optionally shrinks or grows the font to fit, and places it again. The font size scales with
 * viewport height relative to baseYResolution.
 */
using UnityEngine;
using Zallelia.Mynos;

[ExecuteInEditMode]
public class GuiTextHelper : GuiHelper
{
    /// <summary>
    /// Font size wanted at baseYResolution. The running value lives in currentFontSize.
    /// </summary>
    public float fontSizeToAchive = 12.0f;
    public float baseYResolution = 1200.0f;
    public float maxAreaWidth = 100.0f; //in percent
    public bool automaticWordWrap = true;

    private string stringToShow = string.Empty;

    private float currentFontSize;
    /// <summary>
    /// Lets Update re-wrap only after maxAreaWidth changes.
    /// </summary>
    private float lastMaxAreaWidth;

    public bool dynamicFontsize;
    public bool scaleUpIfSmaller;

    public GameObject[] gameObjectsToSyncronize;
    private MynosGame game;

    protected void Start()
    {
        if (gameObject.GetComponent<GUIText>() == null)
        {
            gameObject.AddComponent<GUIText>();
        }
        transform.localPosition = new Vector3(0, 0, depth);
        // A zero scale leaves size and placement to the pixel values set in DoUpdate.
        transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);


        game = null;
        GameObject gamePrefab = GameObject.Find("GamePrefab");
        if (gamePrefab != null)
        {
            game = gamePrefab.GetComponent<MynosGame>();

            if (game != null)
            {
                game.EventManager.RegisterListener(MynosEventType.LanguageChanged, new EventManager.EventDelegate(OnLanguageChanged));
            }
        }

        this.UpdateText();
    }

    private void OnLanguageChanged(MynosEvent e)
    {
        this.UpdateText();
        // Re-wraps right away because the new string has no line breaks yet.
        if (gameObject.activeSelf && automaticWordWrap)
            UpdateLinewrap();
    }

    public void OnDestroy()
    {
        if (game != null)
        {
            // A new delegate for the same method and instance compares equal to the one passed in
            // Start.
            game.EventManager.RemoveListener(MynosEventType.LanguageChanged, new EventManager.EventDelegate(OnLanguageChanged));
        }
    }

    private void UpdateText()
    {
        TextComponent textComponent = gameObject.GetComponent<TextComponent>();

        // Without a TextComponent or game, the text already on the GUIText stays as the source.
        stringToShow = guiText.text;

        if (textComponent != null && game != null)
        {
            // When EqualLanguage is true, the component's own Text is used. Otherwise the text is
            // looked up by Id.
            if(game.EqualLanguage())
            {
                stringToShow = textComponent.Text;
            }
            else
            {
                stringToShow = game.LanguageMessage(textComponent.Id);
            }

            if (stringToShow == null)
            {
                stringToShow = "EMPTY";
            }
            if (!GameObject.Find("GamePrefab").GetComponent<MynosGame>().ShowLocaTextIds)
            {
                // Keeps only the part before the first '{' or '_'. For example, "Hello_12" becomes
                // "Hello".
                stringToShow = stringToShow.Split('{', '_')[0];
            }

            gameObject.guiText.text = stringToShow;
        }

        // Resets the running size, so fitting starts again from the target for each new string.
        currentFontSize = fontSizeToAchive;
    }

    /// <summary>
    /// Removes the existing newlines, then adds words one by one and measures the width of the
    /// rendered text after each. When the width passes maxwidth, the last word moves to a new line.
    /// After a break the rect measures the widest line. A first word that is too wide stays alone
    /// on the line.
    /// </summary>
    private string WordWrapAtWidth(string input, float maxwidth)
    {
        if (input == null)
        {
            return string.Empty;
        }

        input = input.Replace("\n", string.Empty);
        string[] words = input.Split(' ');
        string result = string.Empty;
        for (int i = 0; i < words.Length; i++)
        {
            string word = words[i];

            if (i == 0)
                result = word;

            if (i > 0)
                result = result + " " + word;

            guiText.text = result;
            float width = guiText.GetScreenRect().width;
            if (width > maxwidth)
            {
                if (i > 0)
                {
                    // Removes the word but keeps the space before it, so the broken line ends in a
                    // space.
                    result = result.Substring(0, result.Length - word.Length);
                    result = result + "\n" + word;
                    guiText.text = result;
                }
                if(dynamicFontsize)
                {
                    FormatGuiTextArea();
                }
            }
        }

        return result;
    }

    private void UpdateLinewrap()
    {
        lastMaxAreaWidth = maxAreaWidth;
        // Uses the full screen width, not the viewport. For example, 50% of 1920 gives 960 pixels,
        // with a 1-pixel minimum.
        float areaWidthInPixels = maxAreaWidth * (Screen.width / 100.0f);

        if(areaWidthInPixels <= 1.0f)
        {
            areaWidthInPixels = 1.0f;
        }

        guiText.text = WordWrapAtWidth(stringToShow, areaWidthInPixels);
    }

    protected override void Update()
    {
        // The first placement uses the current size before fitting. The second call below applies
        // the fitted size. The base save step runs on both calls.
        DoUpdate();

        if (automaticWordWrap && lastMaxAreaWidth != maxAreaWidth)
        {
            UpdateLinewrap();
        }
        if (dynamicFontsize && guiText.text.Length > 0)
        {
            FormatGuiTextArea();
        }

        DoUpdate();
    }

    public void DoUpdate()
    {
        base.Update();

        Vector2 pos = GetCorrectedPosition(guiText.GetScreenRect().width, guiText.GetScreenRect().height);
        guiText.pixelOffset = new Vector2(pos.x, pos.y);
        // Example: 12 * 1080 / 1200 = 10.8, which truncates to 10.
        guiText.fontSize = (int) (currentFontSize * (ViewportHeight / baseYResolution));
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, depth);
    }

    /// <summary>
    /// Changes the size in 0.1 steps, calling DoUpdate after each to measure again. Shrinking stops
    /// once the text fits or the size reaches 0.1. Growing continues while scaleUpIfSmaller is set
    /// and the text is narrower than the area. Because fontSize is an integer, several steps can
    /// leave the rendered size unchanged.
    /// </summary>
    private void FormatGuiTextArea()
    {
        float areaWidthInPixels = maxAreaWidth * (Screen.width / 100.0f);
        while (guiText.GetScreenRect().width > areaWidthInPixels && currentFontSize > 0.1f)
        {
            currentFontSize -= 0.1f;
            DoUpdate();
        }
        while (scaleUpIfSmaller && guiText.GetScreenRect().width < areaWidthInPixels)
        {
            currentFontSize += 0.1f;
            DoUpdate();
        }
    }
}
