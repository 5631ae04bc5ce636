/*
 * Wraps a native library's Steam calls behind a lazily created singleton, so callers work with
 * plain bools, strings and numbers. Most native functions return an int that counts as success
 * only when it equals 1; the overlay, subscription and account calls pass native values straight
 * through. InitSteam starts a thread that repeatedly calls the native update. ShutdownSteam stops
 * that loop and calls the native shutdown, sharing one lock with the loop so the two native calls
 * never overlap. SetLogFunctions hands native code pointers to three managed delegates.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Zallelia.Utilities;

namespace Zallelia.Ecosystems.Steam
{
    public class SteamAPI : LazySingleton<SteamAPI>
    {
        /// <summary>
        /// Created and started only when native initialization succeeds; stays null otherwise.
        /// </summary>
        private Thread updateThread = null;
        /// <summary>
        /// Held around every native update and the native shutdown, so shutdown waits for an update
        /// already in progress.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Kept in fields so the delegates stay reachable while native code holds their function
        /// pointers; a collected delegate would leave those pointers dangling.
        /// </summary>
        private Delegate printLog = null;
        private Delegate printWarning = null;
        private Delegate printError = null;

        /// <summary>
        /// Overlay names passed as-is to ActivateGameOverlay.
        /// </summary>
        public const string OverlayFriends = "Friends";
        public const string OverlayCommunity = "Community";
        public const string OverlayPlayers = "Players";
        public const string OverlaySettings = "Settings";
        public const string OverlayGameGroup = "OfficialGameGroup";
        public const string OverlayAchievements = "Achievements";

        /// <summary>
        /// Set only after a successful InitSteam and cleared by ShutdownSteam; the update loop
        /// checks it before each pass.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Each argument must be a non-generic delegate; a null or generic delegate makes
        /// GetFunctionPointerForDelegate throw before any pointer reaches native code.
        /// </summary>
        public void SetLogFunctions(Delegate printLog, Delegate printWarning, Delegate printError)
        {
            this.printLog = printLog;
            this.printWarning = printWarning;
            this.printError = printError;

            ExternalSetLogFunctions(
                Marshal.GetFunctionPointerForDelegate(this.printLog),
                Marshal.GetFunctionPointerForDelegate(this.printWarning),
                Marshal.GetFunctionPointerForDelegate(this.printError)
            );
        }

        public bool InitSteam()
        {
            // A native result of 1 yields true and starts the update thread; any other value
            // returns false, with no thread started and IsRunning unchanged.
            if (ExternalInitSteam() == ExternalReturnResultSuccess)
            {
                IsRunning = true;
                // Threads are foreground by default, so this loop keeps the process alive until
                // ShutdownSteam clears IsRunning.
                updateThread = new Thread(Update);
                updateThread.Start();

                return true;
            }
            return false;
        }

        public bool IsInitialized()
        {
            return ExternalIsInitialized() == ExternalReturnResultSuccess;
        }

        /// <summary>
        /// Like the other int-returning wrappers, a native 0, 2 or -1 all map to false, so callers
        /// cannot tell failure kinds apart.
        /// </summary>
        public bool HasAchievements()
        {
            return ExternalHasAchievements() == ExternalReturnResultSuccess;
        }

        public bool RequestStats()
        {
            return ExternalRequestStats() == ExternalReturnResultSuccess;
        }

        public bool SetAchievement(string id)
        {
            return ExternalSetAchievement(id) == ExternalReturnResultSuccess;
        }

        public bool GetAchievement(string id)
        {
            return ExternalGetAchievement(id) == ExternalReturnResultSuccess;
        }

        public bool ClearAchievement(string id)
        {
            return ExternalClearAchievement(id) == ExternalReturnResultSuccess;
        }
        
        public bool ResetAllStats()
        {
            return ExternalResetAllStats() == ExternalReturnResultSuccess;
        }

        public void ActivateGameOverlay(string overlay)
        {
            ExternalActivateGameOverlay(overlay);
        }

        public void ActivateGameOverlayToWebPage(string url)
        {
            ExternalActivateGameOverlayToWebPage(url);
        }

        /// <summary>
        /// Returns the native bool directly rather than comparing against the success code.
        /// </summary>
        public bool IsOverlayEnabled()
        {
            return ExternalIsOverlayEnabled();
        }

        public bool IsSubscribedApp(uint appId)
        {
            return ExternalIsSubscribedApp(appId);
        }

        public ulong Get64BitAccountID()
        {
            return ExternalGet64BitAccountID();
        }

        public ulong GetStaticAccountKey()
        {
            return ExternalGetStaticAccountKey();
        }

        public void ShutdownSteam()
        {
            // Cleared before taking the lock so the loop sees false on its next check, while the
            // lock keeps shutdown from running during an update.
            IsRunning = false;
            lock (lockObj)
                ExternalShutdownSteam();
        }

        private void Update()
        {
            while (IsRunning)
            {
                // The 30 ms pause caps the loop at about 33 native updates per second, plus the
                // time each update takes.
                Thread.Sleep(30);
                lock (lockObj)
                    ExternalUpdateSteam();
            }
        }

        /// <summary>
        /// The only native result treated as success by the int-returning wrappers.
        /// </summary>
        private static readonly int ExternalReturnResultSuccess = 1;

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalSetLogFunctions")]
        private static extern void ExternalSetLogFunctions(
            IntPtr printLog,
            IntPtr printWarning,
            IntPtr printError
        );

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalInitSteam")]
        private static extern int ExternalInitSteam();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalRequestStats")]
        private static extern int ExternalRequestStats();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalIsInitialized")]
        private static extern int ExternalIsInitialized();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalHasAchievements")]
        private static extern int ExternalHasAchievements();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalSetAchievement")]
        private static extern int ExternalSetAchievement(string id);

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalGetAchievement")]
        private static extern int ExternalGetAchievement(string id);

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalClearAchievement")]
        private static extern int ExternalClearAchievement(string id);

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalResetAllStats")]
        private static extern int ExternalResetAllStats();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalActivateGameOverlay")]
        private static extern void ExternalActivateGameOverlay(string overlay);

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalActivateGameOverlayToWebPage")]
        private static extern void ExternalActivateGameOverlayToWebPage(string url);

        /// <summary>
        /// Default marshaling reads this native return value as a 4-byte BOOL, where zero is false
        /// and any other value is true.
        /// </summary>
        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalIsOverlayEnabled")]
        private static extern bool ExternalIsOverlayEnabled();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalIsSubscribedApp")]
        private static extern bool ExternalIsSubscribedApp(uint appId);

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalGet64BitAccountID")]
        private static extern ulong ExternalGet64BitAccountID();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalGetStaticAccountKey")]
        private static extern ulong ExternalGetStaticAccountKey();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalUpdateSteam")]
        private static extern void ExternalUpdateSteam();

        [DllImport("Zallelia.Ecosystems.Steam.External", EntryPoint = "ExternalShutdownSteam")]
        private static extern void ExternalShutdownSteam();
    }
}
