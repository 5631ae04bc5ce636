/*
 * Loads subtitle lists from the game data Subtitles folder at init, keyed by lowercased file name
 * without extension, and plays them back while a movie runs. The movie event handlers and the
 * subtitle toggle set shared state: the current movie name, elapsed time, next subtitle index and
 * paused flag. UpdateSystem advances that time each frame and queues a ShowText event once the
 * next subtitle's start time has passed. The on/off preference lives in PlayerPrefs, so it
 * persists and gates both starting and advancing playback.
 */
using System;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using UnityEngine;
using System.IO;
using Zallelia.Mynos.Util;

public class SubtitleSystem : MynosSystem
{
    /// <summary>
    /// Seconds since the current movie's subtitles began; it grows only while not paused and
    /// subtitles are on.
    /// </summary>
    private float currentMovieTime;

    /// <summary>
    /// Index of the next subtitle in the current movie's list; only this one entry is checked per
    /// update, so at most one ShowText event is queued per frame.
    /// </summary>
    private int currentMovieSubtitleIndex;
    private bool moviePaused;

    private Dictionary<string, List<Zallelia.Mynos.EventData.SubtitleData>> subtitles = new Dictionary<string, List<Zallelia.Mynos.EventData.SubtitleData>>();

    /// <summary>
    /// An empty string means no movie subtitles are active, which UpdateSystem tests before doing
    /// any work.
    /// </summary>
    private string currentMovieName = string.Empty;

    public SubtitleSystem()
    {
    }

    public bool Subtitles
    {
        get
        {
            // A key that was never set reads as 0, so subtitles start off.
            return Convert.ToBoolean(PlayerPrefs.GetInt("Subtitles"));
        }

        private set
        {
            PlayerPrefs.SetInt("Subtitles", Convert.ToInt32(value));
        }
    }

    public override void InitSystem(Zallelia.Mynos.IGame game)
    {
        base.InitSystem(game);

        string[] subtitleFiles = Directory.GetFiles(MynosGame.PathToGameData + "Subtitles");
        for (int i = 0; i < subtitleFiles.Length; ++i)
        {
            FileInfo currentFileInfo = new FileInfo(subtitleFiles[i]);
            // Removes the extension and lowercases the rest, e.g. "Intro.myn" gives the key
            // "intro", matching the lowercased name OnPlayMovie stores.
            string subtitleKey = currentFileInfo.Name.Substring(0, currentFileInfo.Name.Length - currentFileInfo.Extension.Length).ToLower();
            // The first file found for a key is kept; a later file with the same base name is
            // skipped.
            if (!subtitles.ContainsKey(subtitleKey))
            {
                try
                {
                    // Only .xml and .myn files are read, with a different second argument to the
                    // reader; files with other extensions are ignored.
                    if (currentFileInfo.Extension == ".xml")
                    {
                        List<Zallelia.Mynos.EventData.SubtitleData> currentSubtitles = XmlPersistence.ReadXmlFromFile<Zallelia.Mynos.Subtitles.SubtitleList>(MynosGame.PathToGameData + "Subtitles/" + currentFileInfo.Name, false).Subtitles;
                        subtitles.Add(subtitleKey, currentSubtitles);
                    }
                    else if (currentFileInfo.Extension == ".myn")
                    {
                        List<Zallelia.Mynos.EventData.SubtitleData> currentSubtitles = XmlPersistence.ReadXmlFromFile<Zallelia.Mynos.Subtitles.SubtitleList>(MynosGame.PathToGameData + "Subtitles/" + currentFileInfo.Name, true).Subtitles;
                        subtitles.Add(subtitleKey, currentSubtitles);
                    }
                }

                catch (Exception e)
                {
                    // A file that fails to load is logged and skipped, and the files already
                    // loaded stay available.
                    Game.LogSystem.Warn("XML-File '" + currentFileInfo.Name + "' is currently breaken! " + e);
                }
            }
        }

        if (subtitles.Count == 0)
        {
            Game.LogSystem.Warn("Couldn't find any subtitle data.");
        }

        Game.EventManager.RegisterListener(MynosActionType.DisplaySubtitles, OnDisplaySubtitles);

        #region moviePlayer
        Game.EventManager.RegisterListener(MynosActionType.PauseMovie, OnPauseMovie);
        Game.EventManager.RegisterListener(MynosActionType.PlayMovie, OnPlayMovie);
        Game.EventManager.RegisterListener(MynosActionType.StopMovie, OnStopMovie);
        #endregion
    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);

        if (currentMovieName != string.Empty && !moviePaused && Subtitles)
        {
            currentMovieTime += dt;

            List<Zallelia.Mynos.EventData.SubtitleData> movieSubtitles = null;
            if (subtitles.TryGetValue(currentMovieName, out movieSubtitles))
            {
                Zallelia.Mynos.EventData.SubtitleData currentSubtitleData = movieSubtitles[currentMovieSubtitleIndex];
                // With currentMovieTime at 2.1 and StartTime at 2.0, this subtitle is shown for
                // EndTime minus StartTime seconds.
                if (currentSubtitleData.StartTime <= currentMovieTime)
                {
                    TextActionData textData = new TextActionData();
                    textData.Duration = currentSubtitleData.EndTime - currentSubtitleData.StartTime;
                    textData.GuiSkin = currentSubtitleData.GuiSkin;
                    textData.Position = currentSubtitleData.Position;
                    textData.Text = currentSubtitleData.Text;
                    textData.TextId = currentSubtitleData.TextId;

                    Zallelia.Mynos.MynosEvent textEvent = new Zallelia.Mynos.MynosEvent(Zallelia.Mynos.MynosActionType.ShowText, textData);
                    Game.EventManager.QueueEvent(textEvent);
                    ++currentMovieSubtitleIndex;

                    // After the last subtitle the state resets, so updates do nothing until the
                    // next PlayMovie.
                    if (movieSubtitles.Count == currentMovieSubtitleIndex)
                    {
                        currentMovieName = string.Empty;
                        currentMovieTime = 0;
                        currentMovieSubtitleIndex = 0;
                    }
                }
            }
        }
    }

    private void OnDisplaySubtitles(Zallelia.Mynos.MynosEvent e)
    {
        Subtitles = (bool)e.EventData;
        // Turning subtitles off also drops the running movie's progress.
        if (!Subtitles)
        {
            currentMovieName = string.Empty;
            currentMovieTime = 0;
            currentMovieSubtitleIndex = 0;
        }
    }

    private void OnPlayMovie(Zallelia.Mynos.MynosEvent e)
    {
        if (Subtitles)
        {
            // Time and index are not reset here; the name is lowercased to match the keys built in
            // InitSystem.
            currentMovieName = ((string)e.EventData).ToLower();
        }
    }

    private void OnStopMovie(Zallelia.Mynos.MynosEvent e)
    {
            currentMovieName = string.Empty;
            currentMovieTime = 0;
            currentMovieSubtitleIndex = 0;
    }

    private void OnPauseMovie(Zallelia.Mynos.MynosEvent e)
    {
        // Each PauseMovie event flips between paused and running, rather than setting a fixed
        // state.
        moviePaused = !moviePaused;
    }
}
