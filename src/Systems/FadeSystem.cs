/*
 * Draws a full-screen overlay whose opacity eases toward transparent or opaque, and a loading
 * screen with an animated icon while a scene changes. Fade and scene actions from the event
 * manager set shared state: direction flags, time left, opacity and the paint flag. UpdateSystem
 * advances that state each unpaused frame and queues FadeInEnd or FadeOutEnd when the time runs
 * out, and OnGUI reads the state to draw. Skipping a fade jumps the opacity to its end value and
 * forces the end event on the next update. InitSystem must run first, because it registers the
 * handlers and loads the icon frames that OnGUI indexes.
 */
using System.Collections.Generic;

using UnityEngine;

using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

public class FadeSystem : MynosSystem
{ 
	private const float changeInterval = 0.01f;
	
	/// <summary>
	/// Frames of the loading animation, added in InitSystem in order; OnGUI indexes into it, so it
	/// must not be empty while a scene change is shown.
	/// </summary>
	private List<Texture> loadingScreenIcon = new List<Texture>();
	private float defaultTime = 3.0f;

	/// <summary>
	/// Seconds left in the current fade; a negative value makes the next update finish the fade.
	/// </summary>
	private float timeLeft;
	
	private bool fadeIn;
	private bool fadeOut;
	private bool paintToScreen;
	/// <summary>
	/// Overlay opacity, from 0 for transparent to 1 for opaque.
	/// </summary>
	private float alphaFadeValue;

	private bool isChangingScene;
	private int loadingIconIndex;
	private float passedTimeSinceChange;

	public FadeSystem()
	{
	}

	public float DefaultTime
	{
		get { return defaultTime; }
		set { defaultTime = value; }
	}

	public void OnGUI()
	{
		if(paintToScreen)
			Fading();

		if(isChangingScene)
		{
			GUI.color = Color.white;
			// The rectangle overshoots each screen edge by one pixel so that no border gap shows.
			GUI.DrawTexture(new Rect(-1, -1, Screen.width + 2, Screen.height + 2), Game.LoadingScreenTexture);
			// The icon is a square 7.5% of the screen width, with its corner 15% of the width in
			// from the right and bottom edges; at 1000 wide it is 75 pixels at x = 850.
			float iconSize = Screen.width * 0.075f;
			float iconBorder = Screen.width * 0.15f;
			GUI.DrawTexture(new Rect(Screen.width - iconBorder,
				Screen.height - iconBorder,
				iconSize, iconSize), loadingScreenIcon[loadingIconIndex]);
		}
		
	}
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		Game.EventManager.RegisterListener(MynosActionType.FadeOut, OnFadeOut);
		Game.EventManager.RegisterListener(MynosActionType.FadeIn, OnFadeIn);
		Game.EventManager.RegisterListener(MynosActionType.SetFadeTime, OnSetFadeTime);
		Game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnChangeScene);
		Game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);
		Game.EventManager.RegisterListener(MynosEventType.SceneHistoryApplied, OnSceneHistoryApplied);
		Game.EventManager.RegisterSkippable(MynosActionType.FadeIn, FinishTheFade);
		Game.EventManager.RegisterSkippable(MynosActionType.FadeOut, FinishTheFade);

		loadingScreenIcon.Add(game.SystemManager.GetSystemDerivedFrom<IAssetSystem>().LoadAssetByName("LoadingIcon/loading_animation_1") as Texture);
		loadingScreenIcon.Add(game.SystemManager.GetSystemDerivedFrom<IAssetSystem>().LoadAssetByName("LoadingIcon/loading_animation_2") as Texture);
		loadingScreenIcon.Add(game.SystemManager.GetSystemDerivedFrom<IAssetSystem>().LoadAssetByName("LoadingIcon/loading_animation_3") as Texture);
		loadingScreenIcon.Add(game.SystemManager.GetSystemDerivedFrom<IAssetSystem>().LoadAssetByName("LoadingIcon/loading_animation_4") as Texture);
		loadingScreenIcon.Add(game.SystemManager.GetSystemDerivedFrom<IAssetSystem>().LoadAssetByName("LoadingIcon/loading_animation_5") as Texture);
		loadingScreenIcon.Add(game.SystemManager.GetSystemDerivedFrom<IAssetSystem>().LoadAssetByName("LoadingIcon/loading_animation_6") as Texture);
	}
	
	public override void UpdateSystem (float dt)
	{
		base.UpdateSystem(dt);
		if(Game.Pause)
			return;
		
		if(fadeIn)
		{
			timeLeft -= dt;
			// Each frame closes the gap to the target by the share of remaining time this frame
			// covers, so the step grows as time runs out and clamps to 1 on the last frame; with
			// dt and frame time of 0.25 and 1 second left, timeLeft drops to 0.75 and a fade out
			// moves the opacity from 0 to a third.
			alphaFadeValue -= alphaFadeValue * Mathf.Clamp01(Time.deltaTime / timeLeft);
		}
		else if(fadeOut)
		{
			timeLeft -= dt;
			alphaFadeValue += (1.0f - alphaFadeValue) * Mathf.Clamp01(Time.deltaTime / timeLeft);
		}
		
		// Also reached after FinishTheFade sets -1; a fade out leaves paintToScreen on so the
		// screen stays covered, and only a fade in turns the overlay off.
		if(timeLeft < 0.0f)
		{
			timeLeft = 0.0f;
			
			if(fadeIn)
			{
				Game.EventManager.QueueEvent(MynosEventType.FadeInEnd, null, "FadeSystem.UpdateSystem");
				paintToScreen = false;
			}
			else if(fadeOut)
			{
				Game.EventManager.QueueEvent(MynosEventType.FadeOutEnd, null, "FadeSystem.UpdateSystem");
			}
			
			fadeIn = false;
			fadeOut = false;
		}

		if(isChangingScene)
		{
			// Advances one frame per update and wraps after the last loaded icon.
			loadingIconIndex++;
			if(loadingIconIndex == loadingScreenIcon.Count)
			{
				loadingIconIndex = 0;
			}
		}
	}
	
	private void OnFadeOut(MynosEvent e)
	{
		FloatBoolData data = (FloatBoolData)e.EventData;

		fadeIn = false;
		fadeOut = true;
		timeLeft = data.Float;
		// A zero or negative duration falls back to DefaultTime.
		if(timeLeft <= 0.0f)
			timeLeft = defaultTime;

		alphaFadeValue = 0.0f;
		paintToScreen = true;
	}
	
	private void OnFadeIn(MynosEvent e)
	{
		FloatBoolData data = (FloatBoolData)e.EventData;
		
		fadeIn = true;
		fadeOut = false;
		timeLeft = data.Float;
		if(timeLeft <= 0.0f)
			timeLeft = defaultTime;

		alphaFadeValue = 1.0f;
		paintToScreen = true;
	}

	private void OnSetFadeTime(MynosEvent e)
	{
		defaultTime = (float)e.EventData;
	}

	private void OnChangeScene(MynosEvent e)
	{
		paintToScreen = true;
		alphaFadeValue = 1.0f;

		isChangingScene = true;
		loadingIconIndex = 0;
		passedTimeSinceChange = 0.0f;
	}

	private void OnSceneChanged(MynosEvent e)
	{
		// Without a loaded game the loading screen ends here; with a loaded game it waits for
		// SceneHistoryApplied instead.
		if(!Game.VariableSystem.GetBoolValue(ReservedVariable.GameLoaded.ToString()))
		{
			isChangingScene = false;
		}
	}
	
	private void OnSceneHistoryApplied(MynosEvent e)
	{
		if(Game.VariableSystem.GetBoolValue(ReservedVariable.GameLoaded.ToString()))
		{
			isChangingScene = false;
		}
	}

	private void FinishTheFade(MynosEvent e)
	{
		if (e.IsActionOfType(MynosActionType.FadeIn))
		{
			alphaFadeValue = 0.0f;
			paintToScreen = false;
		}
		else
		{
			alphaFadeValue = 1.0f;
		}

		// Makes the next unpaused update queue the matching end event and clear both fade flags.
		timeLeft = -1.0f;

		FloatBoolData data = (FloatBoolData)e.EventData;
		// If the action asked for it and fewer seconds have passed than its duration, pending
		// delays from the same source are cut by the rest: a duration of 3 at age 1 cuts them by
		// 2.
		if ((data.Bool) && (e.EventAge < data.Float))
		{
			Game.EventManager.ShortenDelays(data.Float - e.EventAge, e.EventSource);
		}
	}

	private void Fading()
	{
		if(Game.FadingTexture != null)
		{
			GUI.color = new Color(1.0f, 1.0f, 1.0f, alphaFadeValue);
			GUI.DrawTexture(new Rect(-1, -1, Screen.width + 2, Screen.height + 2), Game.FadingTexture);
		}
		else
		{
			// Without a fading texture the loading texture is tinted black, so the overlay becomes
			// a black fade.
			GUI.color = new Color(0.0f, 0.0f, 0.0f, alphaFadeValue);
			GUI.DrawTexture(new Rect(-1, -1, Screen.width + 2, Screen.height + 2), Game.LoadingScreenTexture);
		}
	}
}
