/*
 * Holds language, display, input and volume settings as plain properties. Boolean options are
 * stored as ints: the Set methods write 1 or 0, and the Get methods treat any nonzero value as
 * true. Equals compares every property except MasterVoiceAudioLevel.
 */
using Zallelia.Mynos.Collections;

public class MynosGameSettings
{
	public MynosGameSettings()
	{
		// The per-voice level map starts empty and non-null, but its public setter can replace it
		// with null.
		this.MasterVoiceAudioLevel = new AlcatrazDictionary< string, float >( );
	}

	public string Language { get; set; }

	public string VoiceLanguage { get; set; }

	public int XResolution { get; set; }

	public int YResolution { get; set; }

	public int Refreshrate { get; set; }

	/// <summary>
	/// SetFullscreen writes only 1 or 0. A raw value such as 2 still reads as true through
	/// GetFullscreen, but Equals treats it as different from 1.
	/// </summary>
	public int Fullscreen { get; set; }

	public void SetFullscreen(bool value)
	{
		Fullscreen = value ? 1 : 0;
	}

	public bool GetFullscreen()
	{
		return Fullscreen != 0;
	}

	public int AntiAliasing { get; set; }

	public int VSyncEnabled { get; set; }

	public void SetVSyncEnabled(bool value)
	{
		VSyncEnabled = value ? 1 : 0;
	}

	public bool GetVSyncEnabled()
	{
		return VSyncEnabled != 0;
	}

	public int QualitySetting{ get; set; }

	public int VideoHD { get; set;}

	public void SetVideoHD(bool value)
	{
		VideoHD = value ? 1 : 0;
	}

	public bool GetVideoHD()
	{
		return VideoHD != 0;
	}

	public int ShowSubtitles { get; set; }

	public void SetShowSubtitles(bool value)
	{
		ShowSubtitles = value ? 1 : 0;
	}

	public bool GetShowSubtitles()
	{
		return ShowSubtitles != 0;
	}

	public int ActivateSnoopKeys { get; set; }

	public void SetActivateSnoopKeys(bool value)
	{
		ActivateSnoopKeys = value ? 1 : 0;
	}

	public bool GetActivateSnoopKeys()
	{
		return ActivateSnoopKeys != 0;
	}

	public int InvertMouseButtons { get; set; }

	public void SetInvertMouseButtons(bool value)
	{
		InvertMouseButtons = value ? 1 : 0;
	}

	public bool GetInvertMouseButtons()
	{
		return InvertMouseButtons != 0;
	}

	public int AlcatrazMode { get; set; }

	public void SetAlcatrazMode(bool value)
	{
		AlcatrazMode = value ? 1 : 0;
	}

	public bool GetAlcatrazMode()
	{
		return AlcatrazMode != 0;
	}

	public float VolumeOverall { get; set; }

	public float VolumeEffect { get; set; }

	public float VolumeVoice { get; set; }

	public float VolumeMusic { get; set; }

	public float VolumeVideo { get; set; }

	public AlcatrazDictionary<string, float> MasterVoiceAudioLevel { get; set; }

	public override bool Equals(object obj)
	{
		// The is check returns false for null and for other types before the cast, so gameSettings
		// is never null below.
		if (!(obj is MynosGameSettings))
		{
			return false;
		}

		bool equals = true;
		MynosGameSettings gameSettings = obj as MynosGameSettings;

		// Null languages match only null; otherwise string Equals compares ordinally and is
		// case-sensitive, so "en" and "EN" differ.
		if (this.Language == null)
		{
			equals &= (gameSettings.Language == null);
		}
		else
		{
			equals &= this.Language.Equals(gameSettings.Language);
		}
		if (this.VoiceLanguage == null)
		{
			equals &= (gameSettings.VoiceLanguage == null);
		}
		else
		{
			equals &= this.VoiceLanguage.Equals(gameSettings.VoiceLanguage);
		}
		equals &= (this.XResolution == gameSettings.XResolution);
		equals &= (this.YResolution == gameSettings.YResolution);
		equals &= (this.Refreshrate == gameSettings.Refreshrate);
		// Int flags are compared raw, so a Fullscreen of 1 and one of 2 are unequal even though
		// both read as true.
		equals &= (this.Fullscreen == gameSettings.Fullscreen);
		equals &= (this.VSyncEnabled == gameSettings.VSyncEnabled);
		equals &= (this.QualitySetting == gameSettings.QualitySetting);
		equals &= (this.AntiAliasing == gameSettings.AntiAliasing);
		equals &= (this.VideoHD == gameSettings.VideoHD);
		equals &= (this.ShowSubtitles == gameSettings.ShowSubtitles);
		equals &= (this.ActivateSnoopKeys == gameSettings.ActivateSnoopKeys);
		equals &= (this.InvertMouseButtons == gameSettings.InvertMouseButtons);
		equals &= (this.AlcatrazMode == gameSettings.AlcatrazMode);

		// Each volume is scaled by 100 and truncated toward zero before comparison. So 0.501 and
		// 0.509 both become 50 and match, while 0.499 becomes 49 and does not.
		equals &= ((int)(this.VolumeEffect * 100f) == (int)(gameSettings.VolumeEffect * 100f));
		equals &= ((int)(this.VolumeMusic * 100f) == (int)(gameSettings.VolumeMusic * 100f));
		equals &= ((int)(this.VolumeVoice * 100f) == (int)(gameSettings.VolumeVoice * 100f));
		equals &= ((int)(this.VolumeVideo * 100f) == (int)(gameSettings.VolumeVideo * 100f));
		equals &= ((int)(this.VolumeOverall * 100f) == (int)(gameSettings.VolumeOverall * 100f));

		return equals;
	}
}
