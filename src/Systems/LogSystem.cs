/*
 * Sets up log4net for the game and passes engine events to it. InitSystem chooses a log file
 * location, loads the configuration from log4net.xml in the Plugins folder under the data path,
 * and registers two listeners. The five level methods forward to one static logger.
 */
using System.IO;
using Zallelia.Mynos;
using log4net;
using log4net.Config;
using UnityEngine;


public class LogSystem : MynosSystem
{

    /// <summary>
    /// Static, so every LogSystem instance writes through the same logger, which is named after
    /// this class.
    /// </summary>
    private static readonly ILog logger = LogManager.GetLogger(typeof(LogSystem));
    private bool gameStarted = false;

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        // Outside the editor the log path is in the persistent data folder; in the editor only the
        // bare file name is used.
        if(!UnityEngine.Application.isEditor)
            GlobalContext.Properties["LogName"] = UnityEngine.Application.persistentDataPath + "/mynosengine.log";
        else
            GlobalContext.Properties["LogName"] = "mynosengine.log";

        FileInfo file = new FileInfo(Application.dataPath + "/Plugins/log4net.xml");
        XmlConfigurator.Configure(file);


        game.EventManager.RegisterListener(OnEvent);
        game.EventManager.RegisterListener(MynosActionType.LogMessage, OnLogMessage);
        Info(string.Format("Mynos Framework Version {0}", VersionInfo.FrameworkVersion));
    }

    public void Debug(string msg)
    {
        logger.Debug(msg);
    }

    public void Error(string msg)
    {
        logger.Error(msg);
    }

    public void Fatal(string msg)
    {
        logger.Fatal(msg);
    }

    public void Info(string msg)
    {
        logger.Info(msg);
    }

    public void Warn(string msg)
    {
        logger.Warn(msg);
    }

    void OnLogMessage(MynosEvent e)
    {
        Info((string)e.EventData);
    }

    void OnEvent(MynosEvent e)
    {
        // Events before GameStarted are dropped, including any whose type is not a MynosEventType.
        // GameStarted itself sets the flag and is logged, and every later event is logged at
        // Debug.
        if (gameStarted)
            Debug(e.ToString());
        else if (e.EventType is MynosEventType)
        {
            if ((MynosEventType)e.EventType == MynosEventType.GameStarted)
            {
                gameStarted = true;
                Debug(e.ToString());
            }
        }
    }
}
