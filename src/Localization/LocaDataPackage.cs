/*
 * Holds one localization entry: numeric ID, source and translated text, character, sound file and
 * path, plus a list of text sources.
 */
using System.Collections.Generic;

public class LocaDataPackage
{
    private List<string> textSources = new List<string>();

    public int TextID { get; set; }
    public string Message { get; set; }
    public string TranslatedMessage { get; set; }
    public string Character { get; set; }
    public string SoundFile { get; set; }
    public string SoundFilePath { get; set; }
    public List<string> TextSources { get { return textSources; } set { textSources = value; } }

    /// <summary>
    /// Builds a multi-line text with one labeled field per line.
    /// </summary>
    public override string ToString()
    {
        return
            "ID: " + TextID + "\n"
            + "Message: " + Message + "\n"
            + "Translation: " + TranslatedMessage + "\n"
            + "Character: " + Character + "\n"
            + "Soundfile: " + SoundFile + "\n"
            + "Soundfile path: " + SoundFilePath + "\n"
            + "Sources: " + TextSources + "\n";
    }
}
