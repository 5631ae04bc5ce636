/*
 * Keeps a copy of the game's display and quality settings and applies them to Unity's Screen and
 * QualitySettings through events. InitSystem fills the properties from the user settings (or the
 * defaults) and from the active quality level. It then registers one handler per setting and
 * queues one event per setting, so the handlers apply the starting values. Each handler unboxes
 * the payload, stores it in its property and writes it to Unity, so the properties mirror the last
 * value applied.
 */
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using UnityEngine;

public class GraphicsSystem : MynosSystem
{

    #region Properties

    public bool FullScreenMode { get; private set; }
    public int ResolutionWidth { get; private set; }
    public int ResolutionHeight { get; private set; }
    public int ResolutionRefreshRate { get; private set; }
    public int PixelLightCount { get; private set; }
    public AnisotropicFiltering AnisotropicFiltering { get; private set; }
    public int AntiAliasing { get; private set; }
    public ShadowProjection ShadowProjection { get; private set; }
    /// <summary>
    /// Unlike most properties this setter is public, but assigning it directly changes only the
    /// stored value; QualitySettings is written only by OnSetShadowCascades and the quality-level
    /// path.
    /// </summary>
    public int ShadowCascades { get; set; }
    public float ShadowDistance { get; set; }
    public BlendWeights BlendWeights { get; private set; }
    public int VsyncCount { get; private set; }
    public float LodBias { get; private set; }
    public int MaximumLodLevel { get; private set; }
    public int QualityLevel { get; private set; }

    #endregion


    #region Methods

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        // The settings system is optional. Without it, resolution, refresh rate, fullscreen,
        // vsync, anti-aliasing and quality level keep their default zero or false, and those
        // defaults are what InitializeGraphicsSettings queues.
        var settingSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
        if(settingSystem != null)
        {
            var settings = settingSystem.GetUserSettings<MynosGameSettings>("User");
            if(settings == null)
            {
                settings = settingSystem.GetDefaultSettings();
            }
            ResolutionWidth = settings.XResolution;
            ResolutionHeight = settings.YResolution;
            ResolutionRefreshRate =  settings.Refreshrate;
            FullScreenMode = settings.GetFullscreen();
            // Maps the boolean to Unity's vSyncCount: enabled gives 1 (sync on every vertical
            // blank), disabled gives 0 (no sync).
            VsyncCount = settings.GetVSyncEnabled() ? 1 : 0;
            AntiAliasing = settings.AntiAliasing;

            QualityLevel = settings.QualitySetting;
            // The level is applied before the reads below so they pick up this level's values;
            // passing true lets Unity also apply its expensive changes, such as anti-aliasing.
            QualitySettings.SetQualityLevel(settings.QualitySetting, true);
        }
       

        AnisotropicFiltering = QualitySettings.anisotropicFiltering;
        BlendWeights = QualitySettings.blendWeights;
        LodBias = QualitySettings.lodBias;
        PixelLightCount = QualitySettings.pixelLightCount;
        MaximumLodLevel = QualitySettings.maximumLODLevel;
        ShadowCascades = QualitySettings.shadowCascades;
        ShadowDistance = QualitySettings.shadowDistance;
        ShadowProjection = QualitySettings.shadowProjection;

        Game.EventManager.RegisterListener(MynosActionType.SetFullScreenMode, OnSetFullScreenMode);
        Game.EventManager.RegisterListener(MynosActionType.SetResolution, OnSetResolution);
        Game.EventManager.RegisterListener(MynosActionType.SetPixelLightCount, OnSetPixelLightCount);
        Game.EventManager.RegisterListener(MynosActionType.SetAnisotropicFiltering, OnSetAnisotropicFiltering);
        Game.EventManager.RegisterListener(MynosActionType.SetAntiAliasing, OnSetAntiAliasing);
        Game.EventManager.RegisterListener(MynosActionType.SetShadowProjection, OnSetShadowProjection);
        Game.EventManager.RegisterListener(MynosActionType.SetShadowCascades, OnSetShadowCascades);
        Game.EventManager.RegisterListener(MynosActionType.SetShadowDistance, OnSetShadowDistance);
        Game.EventManager.RegisterListener(MynosActionType.SetBlendWeights, OnSetBlendWeights);
        Game.EventManager.RegisterListener(MynosActionType.SetVsyncCount, OnSetVsyncCount);
        Game.EventManager.RegisterListener(MynosActionType.SetLodBias, OnSetLodBias);
        Game.EventManager.RegisterListener(MynosActionType.SetMaximumLodLevel, OnSetMaximumLodLevel);
        Game.EventManager.RegisterListener(MynosActionType.SetQualityLevel, OnSetQualityLevel);

        // Runs after every listener is registered, so the handlers exist when the queued events
        // are dispatched.
        InitializeGraphicsSettings();
    }

    private void OnSetFullScreenMode(MynosEvent e)
    {
        // Unboxing needs the exact payload type, here and in every handler below. For example,
        // ShadowDistance needs a boxed float, so a payload of 50 (an int) instead of 50f throws
        // InvalidCastException.
        FullScreenMode = (bool)e.EventData;
        Screen.fullScreen = FullScreenMode;
    }

    private void OnSetResolution(MynosEvent e)
    {
        var data = (ResolutionData)e.EventData;
        ResolutionWidth = data.Width;
        ResolutionHeight = data.Height;
        ResolutionRefreshRate = data.RefreshRate;
        // Uses the stored FullScreenMode, so a fullscreen change must be handled before this event
        // to take effect here; InitializeGraphicsSettings queues fullscreen first.
        Screen.SetResolution(ResolutionWidth, ResolutionHeight, FullScreenMode, ResolutionRefreshRate);
    }

    private void OnSetPixelLightCount(MynosEvent e)
    {
        PixelLightCount = (int)e.EventData;
        QualitySettings.pixelLightCount = PixelLightCount;
    }

    private void OnSetAnisotropicFiltering(MynosEvent e)
    {
        AnisotropicFiltering = (AnisotropicFiltering)e.EventData;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering;
    }

    private void OnSetAntiAliasing(MynosEvent e)
    {
        AntiAliasing = (int)e.EventData;
        QualitySettings.antiAliasing = AntiAliasing;
    }

    private void OnSetShadowProjection(MynosEvent e)
    {
        ShadowProjection = (ShadowProjection)e.EventData;
        QualitySettings.shadowProjection = ShadowProjection;
    }

    private void OnSetShadowCascades(MynosEvent e)
    {
        ShadowCascades = (int)e.EventData;
        QualitySettings.shadowCascades = ShadowCascades;
    }

    private void OnSetShadowDistance(MynosEvent e)
    {
        ShadowDistance = (float)e.EventData;
        QualitySettings.shadowDistance = ShadowDistance;
    }

    private void OnSetBlendWeights(MynosEvent e)
    {
        BlendWeights = (BlendWeights)e.EventData;
        QualitySettings.blendWeights = BlendWeights;
    }

    private void OnSetVsyncCount(MynosEvent e)
    {
        VsyncCount = (int)e.EventData;
        QualitySettings.vSyncCount = VsyncCount;
    }

    private void OnSetLodBias(MynosEvent e)
    {
        LodBias = (float)e.EventData;
        QualitySettings.lodBias = LodBias;
    }

    private void OnSetMaximumLodLevel(MynosEvent e)
    {
        MaximumLodLevel = (int)e.EventData;
        QualitySettings.maximumLODLevel = MaximumLodLevel;
    }

    private void OnSetQualityLevel(MynosEvent e)
    {
        QualityLevel = (int)e.EventData;
        // Switching levels makes Unity replace its per-level values, anti-aliasing and vsync
        // included.
        QualitySettings.SetQualityLevel(QualityLevel, true);
        // Reapplies the stored anti-aliasing and vsync so the user's choices survive the level
        // change. For example, with AntiAliasing 4, a level whose default is 0 would otherwise
        // leave Unity at 0.
        OnSetAntiAliasing(new MynosEvent(MynosActionType.SetAntiAliasing, AntiAliasing));
        OnSetVsyncCount(new MynosEvent(MynosActionType.SetVsyncCount, VsyncCount));
        // The other settings take the new level's values, and the properties are refreshed to
        // match Unity.
        AnisotropicFiltering = QualitySettings.anisotropicFiltering;
        BlendWeights = QualitySettings.blendWeights;
        LodBias = QualitySettings.lodBias;
        PixelLightCount = QualitySettings.pixelLightCount;
        MaximumLodLevel = QualitySettings.maximumLODLevel;
        ShadowCascades = QualitySettings.shadowCascades;
        ShadowDistance = QualitySettings.shadowDistance;
        ShadowProjection = QualitySettings.shadowProjection;
    }

    /// <summary>
    /// Turns the current property values into events, so the handlers that serve runtime changes
    /// also apply the startup state. Fullscreen is queued before resolution because the resolution
    /// handler reads FullScreenMode.
    /// </summary>
    private void InitializeGraphicsSettings()
    {
        var resData = new ResolutionData
        {
            Width = ResolutionWidth,
            Height = ResolutionHeight,
            RefreshRate = ResolutionRefreshRate,
        };
        Game.EventManager.QueueEvent(MynosActionType.SetFullScreenMode, FullScreenMode);
        Game.EventManager.QueueEvent(MynosActionType.SetResolution, resData);
        Game.EventManager.QueueEvent(MynosActionType.SetPixelLightCount, PixelLightCount);
        Game.EventManager.QueueEvent(MynosActionType.SetAnisotropicFiltering, AnisotropicFiltering);
        Game.EventManager.QueueEvent(MynosActionType.SetAntiAliasing, AntiAliasing);
        Game.EventManager.QueueEvent(MynosActionType.SetShadowProjection, ShadowProjection);
        Game.EventManager.QueueEvent(MynosActionType.SetShadowCascades, ShadowCascades);
        Game.EventManager.QueueEvent(MynosActionType.SetShadowDistance, ShadowDistance);
        Game.EventManager.QueueEvent(MynosActionType.SetBlendWeights, BlendWeights);
        Game.EventManager.QueueEvent(MynosActionType.SetVsyncCount, VsyncCount);
        Game.EventManager.QueueEvent(MynosActionType.SetLodBias, LodBias);
        Game.EventManager.QueueEvent(MynosActionType.SetMaximumLodLevel, MaximumLodLevel);
        // Queued last, so if events are handled in order it runs after the individual values. It
        // then reapplies anti-aliasing and vsync and reads the remaining values back from the
        // level.
        Game.EventManager.QueueEvent(MynosActionType.SetQualityLevel, QualityLevel);
    }

    #endregion
}
