/*
 * Shows scrolling credits with Unity's immediate-mode GUI. At start-up it reads every file in the
 * credits folder into a dictionary keyed by language. It also loads a font and textures through
 * the asset system. ShowCredits splits the selected language's text into lines and starts them
 * just below the screen. UpdateSystem moves them upward each frame and stops once all have passed
 * the top. OnGUI draws the visible lines, a background when the main menu is active, and two
 * border textures on top.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using Zallelia.Mynos;
using Zallelia.Mynos.Util;
using Zallelia.Mynos.Triggers;

public class CreditsSystem : MynosSystem
{
	class CreditLine
	{
		public bool bold = false;
		public string text = string.Empty;
	}	
	
	/// <summary>
	/// fontSize is scaled by screen width in InitSystem. scrollspeed and offset are percentages of
	/// screen width: speed per second and line height.
	/// </summary>
	private float fontSize = 24;
	private float scrollspeed = 6.5f;
	private float offset = 3;
	
	private Dictionary<string, string> creditData;
	
	private bool isShowing = false;
	private GUIStyle textStyle;
	
	private List<CreditLine> creditLines;
	
	/// <summary>
	/// Vertical pixel position of the first line; it starts at the screen height and decreases.
	/// </summary>
	private float creditPos = 0;
	
	private bool isMainMenu;
	
	Texture upperBorder;
	Texture lowerBorder;
	Texture background;
	
	public CreditsSystem()
	{	
	}
	
	public bool IsShowing()
	{
		return isShowing;
	}
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);
		
		// load data from creditfile
		creditData = new Dictionary<string, string>();
		
		string[] allFiles = Directory.GetFiles(Application.dataPath + "/GameData/Credits/");
		
		foreach(string path in allFiles)
		{
			FileInfo fileInfo = new FileInfo(path);
			
			string creditText = string.Empty;
			// The key is the file name without its extension and dots, in lower case: "en.myn"
			// gives "en" and "de.txt" gives "de".
			string languageKey = fileInfo.Name.Replace(fileInfo.Extension, string.Empty).Replace(".", string.Empty).ToLower(); // remove ".myn" and remove all dots
			
			if(fileInfo.Name.EndsWith(".myn"))
			{
				// Files ending in ".myn" go through Encryption.Decrypt; all others are read as
				// plain text.
				creditText = Encryption.Decrypt(File.ReadAllBytes(fileInfo.FullName));
			}
			else
			{
				creditText = File.ReadAllText(fileInfo.FullName);
			}
			
			// If two files give the same key, the first one read wins.
			if(!creditData.ContainsKey(languageKey))
			{
				creditData.Add(languageKey, creditText);
			}
		}
		
		// load assets
		IAssetSystem assetSystem = Game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
		textStyle = new GUIStyle();
		textStyle.font = assetSystem.LoadAssetByName("Dialogues/atwriter") as Font;
		textStyle.normal.textColor = Color.white;
		textStyle.alignment = TextAnchor.UpperCenter;
		// At 1920 pixels wide the font is 24 * 1920 / 1000 = 46.08, truncated to 46.
		textStyle.fontSize = (int)(fontSize * Screen.width / 1000.0f);
				
		lowerBorder = assetSystem.LoadAssetByName("Menu/Credits/GOL_Credits_Version_Blackoben") as Texture;
		upperBorder = assetSystem.LoadAssetByName("Menu/Credits/GOL_Credits_Version_Blackunten") as Texture;
		
		background = assetSystem.LoadAssetByName("Menu/Credits/BG") as Texture;

		// register action listener
		Game.EventManager.RegisterListener(MynosActionType.ShowCredits, new EventManager.EventDelegate(OnShowCredits));
		Game.EventManager.RegisterListener(MynosActionType.StopCredits, new EventManager.EventDelegate(OnStopCredits));
	}
	
	public override void UpdateSystem(float dt)
	{
		base.UpdateSystem(dt);
		
		if(isShowing)
		{
			// 6.5% of screen width per second: 65 px/s at 1000 px wide, where a line is 30 px
			// tall.
			float dspeed = Screen.width * 0.01f * scrollspeed;
			creditPos -= dspeed * dt;
			
			float lheight = Screen.width * 0.01f * offset;
			
			// Ends when the position reaches -count * lineHeight. With 100 lines on a 1000x800
			// screen that is -3000 from a start of 800, so 3800 / 65 ≈ 58 seconds.
			if(creditPos <= (-creditLines.Count * lheight))
			{
				isShowing = false;
				Game.EventManager.QueueEvent(MynosEventType.CreditsStopped, null, "CreditSystem.UpdateSystem");
			}
		}
	}

	private void OnGUI()
	{
		
		float lheight = Screen.width * 0.01f * offset;
		
		if(isShowing)
		{
			if(isMainMenu)
			{
				GUI.DrawTexture (new Rect(-1f, -1f, Screen.width+2, Screen.height+2), background);
			}
			
			for(int i = 0; i < creditLines.Count; i++)
			{
				float currLinePos = creditPos + i * lheight;
				
				// A line is drawn only while its top lies between 0 and the screen height.
				if(currLinePos >= 0 && currLinePos <= Screen.height)
				{
					CreditLine line = creditLines[i];
					
					textStyle.fontStyle = line.bold ? FontStyle.Bold : FontStyle.Normal;
					
					GUI.Label(
						new Rect(0, currLinePos, Screen.width, Screen.height),
						line.text,
						textStyle);
				}
			}
			
			// The borders are drawn after the text so they cover it.
			Rect borderRect = new Rect(-1f, -1f, Screen.width+2, Screen.height+2);
			GUI.DrawTexture(borderRect, lowerBorder);
			GUI.DrawTexture(borderRect, upperBorder);

		}	
	}
	
	private void OnShowCredits(MynosEvent e)
	{
		isShowing = true;
		
		isMainMenu = Game.VariableSystem.GetBoolValue(ReservedVariable.MainMenuSceneActive.ToString());

		// Starting at the screen height places the first line just below the visible area.
		creditPos = Screen.height;
		
		creditLines = new List<CreditLine>();
		// The selected language is lowercased to match the file keys; the indexer throws if no
		// file produced that key.
		string[] lines = creditData[Game.SelectedLanguage.ToLower()].Split(new char[] { '\n' } );
		foreach(string l in lines)
		{
			CreditLine newLine = new CreditLine();
			// Only a leading "<b>" makes a line bold, but every "<b>" in the line is removed from
			// the text.
			newLine.bold = l.StartsWith("<b>");
			newLine.text = l.Replace("<b>", string.Empty);
			
			creditLines.Add(newLine);
		}
		
		// Both start and manual stop fire immediately, while the natural end in UpdateSystem
		// queues CreditsStopped.
		Game.EventManager.FireImmediately(MynosEventType.CreditsStarted, null, "CreditsSystem.OnShowCredits");
	}
	
	private void OnStopCredits(MynosEvent e)
	{
		isShowing = false;
		Game.EventManager.FireImmediately(MynosEventType.CreditsStopped, null, "CreditsSystem.OnStopCredits");
	}
}
