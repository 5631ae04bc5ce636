/*
 * Captures screenshots to disk through Unity and deletes them, in reply to screenshot actions and
 * to savegame events. A bare file name is placed in a Screenshots folder under the persistent data
 * path and gets a .png extension. A capture starts a coroutine that polls each frame until the
 * file exists and then queues ScreenshotTaken. A successful delete queues ScreenshotDeleted. Two
 * fields decide whether saving a game takes an image and whether deleting a savegame removes one.
 */
using System;
using System.Collections;
using Zallelia.Mynos;
using UnityEngine;

/// <summary>	
/// Saves screenshots to the hard drive.
/// </summary>
internal class ScreenshotSystem : MynosSystem
{
    /// <summary>
    /// Off by default, so OnGameSaved captures nothing; the next flag, on by default, lets
    /// OnSavegameDeleted remove the matching image.
    /// </summary>
    private bool autoTakeOnGamesave = false;
    private bool autoDeleteOnDeleteGamesave = true;

    public static string ScreenshotPath
    {
        // The path ends with a slash, so file names can be appended directly.
        get { return Application.persistentDataPath + "/Screenshots/"; }
    }

    public override void InitSystem(Zallelia.Mynos.IGame game)
    {
        base.InitSystem(game);
        
        // The folder is created at init, so bare file names resolve to an existing directory.
        if (!System.IO.Directory.Exists(ScreenshotPath))
        {
            System.IO.Directory.CreateDirectory(ScreenshotPath);
        }

        Game.EventManager.RegisterListener(MynosActionType.TakeScreenshot, OnTakeScreenshot);
        Game.EventManager.RegisterListener(MynosActionType.TakeScreenshotByDate, OnTakeScreenshotByDate);
        Game.EventManager.RegisterListener(MynosActionType.DeleteScreenshot, OnDeleteScreenshot);

        Game.EventManager.RegisterListener(MynosEventType.GameSaved, OnGameSaved);
        Game.EventManager.RegisterListener(MynosEventType.SavegameDeleted, OnSavegameDeleted);
    }

    private void OnTakeScreenshot(MynosEvent e)
    {
        string filepath = (string) e.EventData;

        // A name with no slash or backslash goes into the screenshot folder, while one with a
        // separator is used as given; for example, shot1 becomes ScreenshotPath plus shot1.png.
        if (!filepath.Contains("/") && !filepath.Contains("\\"))
        {
            filepath = ScreenshotPath + filepath;
        }

        // The check is case-sensitive, so a name ending in .PNG still gets .png appended.
        if (!filepath.EndsWith(".png"))
        {
            filepath += ".png";
        }

        TakeScreenshot(filepath);
    }
    
    private void OnTakeScreenshotByDate(MynosEvent e)
    {
        // Month, day, hour, minute and second are padded to two digits and milliseconds to three,
        // so the names sort by time.
        string filepath = string.Format("Screenshot--{0}-{1:D2}-{2:D2}--{3:D2}-{4:D2}-{5:D2}-{6:D3}.png", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);

        TakeScreenshot(ScreenshotPath + filepath);
    }

    private void OnDeleteScreenshot(MynosEvent e)
    {
        string filepath = (string) e.EventData;

        DeleteScreenshot(filepath);
    }

    private void OnGameSaved(MynosEvent e)
    {
        if (autoTakeOnGamesave)
        {
            string gamestateFilename = (string) e.EventData;
            // The image goes to the savegame folder under the savegame name with .png appended.
            gamestateFilename = SavegameSystem.PathToSavegames + gamestateFilename + ".png"; 

            TakeScreenshot(gamestateFilename);
        }
    }

    private void OnSavegameDeleted(MynosEvent e)
    {
        if (autoDeleteOnDeleteGamesave)
        {
            string gamestateFilename = (string) e.EventData;

            // The .xml of the savegame name is swapped for .png to find its image; for example,
            // slot1.xml becomes slot1.png.
            gamestateFilename = gamestateFilename.Replace(".xml", ".png");
            gamestateFilename = SavegameSystem.PathToSavegames + gamestateFilename;

            DeleteScreenshot(gamestateFilename);
        }
    }
    
    private void TakeScreenshot(string filepath)
    {
        System.IO.FileInfo file = new System.IO.FileInfo(filepath);
        // Creates the target folder, which matters for paths outside the screenshot folder.
        if (!System.IO.Directory.Exists(file.DirectoryName))
        {
            System.IO.Directory.CreateDirectory(file.DirectoryName);
        }

        // Unity writes the file after this call returns, which is why the coroutine polls for it.
        Application.CaptureScreenshot(filepath);
        
        // Fire event when file exists
        StartCoroutine(CheckForTakenScreenshot(filepath));
    }

    private IEnumerator CheckForTakenScreenshot(string filepath)
    {
        // Polls once per frame with no frame limit; ScreenshotTaken is queued only after the file
        // appears.
        while (!System.IO.File.Exists(filepath))
        {
            yield return null;
        }
        
        // Take screenshot event
        Game.EventManager.QueueEvent(MynosEventType.ScreenshotTaken, filepath, "ScreenshotSystem.TakeScreenshot");
    }

    private void DeleteScreenshot(string filepath)
    {
        // Uses the same folder and .png rules as OnTakeScreenshot, so a path containing separators
        // is kept as given.
        if (!filepath.Contains("/") && !filepath.Contains("\\"))
        {
            filepath = ScreenshotPath + filepath;
        }

        if (!filepath.EndsWith(".png"))
        {
            filepath += ".png";
        }

        // A missing file only logs a warning, and no event is queued.
        if (!System.IO.File.Exists(filepath))
        {
            Debug.LogWarning("The file you are trying to delete does not exist: " + filepath);
            return;
        }

        System.IO.File.Delete(filepath);

        // Existence is checked again after deleting, and ScreenshotDeleted is queued only when the
        // file is gone.
        if (!System.IO.File.Exists(filepath))
        {
            // Delete screenshot event
            Game.EventManager.QueueEvent(MynosEventType.ScreenshotDeleted, filepath, "ScreenshotSystem.DeleteScreenshot");
        }
        else
        {
            Debug.LogWarning("Not able to delete screenshot: " + filepath);
        }
    }
}
