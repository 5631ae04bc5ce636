/*
 * Draws a snoop-key icon over each SnoopKeyComponent's screen position every GUI pass, as either a
 * plain texture or an animated sprite. Events toggle whether keys are listed, whether drawing is
 * active, whether hotspots count, and whether a menu or the inventory hides the icons. The list is
 * filled on ShowSnoopKeys, cleared on HideSnoopKeys, and rebuilt on scene changes only while it is
 * shown. At start the saved or default user settings decide, through a queued event, whether keys
 * are active.
 */
using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos;

public class SnoopKeySystem : MynosSystem
{
	private List<SnoopKeyComponent> snoopKeys;
	private AnimatedSpriteSystem animatedSpriteSystem;
	private bool isShowingMainMenu = false;
	private bool isShowingInventory = false;
	private bool hotspotsAreActive = true;
    private bool isActive = true;

    public float xOffset = 0.0125f;
    public float yOffset = -0.018f;

    /// <summary>
    /// Set once when the system is created, e.g. 1080 / 13 = 83 pixels by integer division; later
    /// resolution changes do not update it.
    /// </summary>
    private int snoopkeySize = Screen.height / 13;
	public Camera SnoopKeyDrawCamera
	{
		get;
		set;
	}
	public int SnoopkeySize
	{
		get
		{
			return snoopkeySize;
		}
	}

    public bool IsActive
    {
        get { return isActive; }
        private set { isActive = value; }
    }
	
	public override void InitSystem (IGame game)
	{
		base.InitSystem (game);
		
		game.EventManager.RegisterListener (MynosActionType.ShowSnoopKeys, OnShowSnoopKeys);
		game.EventManager.RegisterListener (MynosActionType.HideSnoopKeys, OnHideSnoopKeys);
		game.EventManager.RegisterListener (MynosActionType.ActivateSnoopKeys, OnActivateSnoopKeys);
		game.EventManager.RegisterListener (MynosActionType.SetHotspotActive, OnSetHotspotActive);
		game.EventManager.RegisterListener (MynosActionType.ShowMenu, OnShowMenu);
		game.EventManager.RegisterListener (MynosActionType.ShowInventory, OnShowInventory);
		game.EventManager.RegisterListener (MynosEventType.SceneChanged, OnUpdateSnoopKeys);
		game.EventManager.RegisterListener (MynosEventType.SceneEnded, OnUpdateSnoopKeys);
		
		// Without a settings system no ActivateSnoopKeys event is queued, so isActive keeps its
		// default true.
		var settingsSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem> ();
		if (settingsSystem != null)
		{
            // Show settings in game start
			var userSettings = settingsSystem.GetUserSettings<MynosGameSettings> ("User");
			if (userSettings == null)
			{
				userSettings = settingsSystem.GetDefaultSettings ();
			}
			Game.EventManager.QueueEvent (MynosActionType.ActivateSnoopKeys, userSettings.GetActivateSnoopKeys (), "SnoopKeySystem.InitSystem");
		}
	}
	
	private void OnGUI ()
	{
		if (!isShowingInventory && !isShowingMainMenu && isActive)
		{
			if (SnoopKeyDrawCamera == null)
			{
				SnoopKeyDrawCamera = Camera.mainCamera;
			}
			
			if (this.animatedSpriteSystem == null)
			{
				this.animatedSpriteSystem = Game.SystemManager.GetSystem<AnimatedSpriteSystem> ();
			}
			
			if (snoopKeys != null && hotspotsAreActive)
			{
				// draw snoopkey
				foreach (SnoopKeyComponent snoopKey in snoopKeys)
				{
					var hotspotComponent = snoopKey.gameObject.GetComponent<HotspotComponent> ();
					// Keys without a HotspotComponent are always drawn; those with one only when
					// ReachAbleHotspot is true.
					if (hotspotComponent == null || hotspotComponent.ReachAbleHotspot)
					{
						Object imageFile = snoopKey.SnoopKeyImage;
						// WorldToScreenPoint measures y from the bottom, while GUI rects measure
						// from the top, hence Screen.height minus y below.
						Vector3 screenPosition = this.SnoopKeyDrawCamera.WorldToScreenPoint (snoopKey.transform.position); 
				
						if (imageFile is Texture2D)
						{
                            // This is for Tex0 and Tex1
				
							Texture2D keyTexture = imageFile as Texture2D;
							// Integer math runs before the float scale: size 83 and a 64x32
							// texture give height 83*32/64 = 41 and width 83*64/32 = 166 at
							// viewport height 1.
							int height = (int)(snoopkeySize * keyTexture.height / keyTexture.width * Camera.mainCamera.rect.height);
                            int width = (int)(snoopkeySize * keyTexture.width / keyTexture.height * Camera.mainCamera.rect.height);
				
							// The offsets are fractions of screen height: at 1080 pixels the icon
							// shifts 13.5 pixels right and 19.44 pixels down.
							GUI.DrawTexture (new Rect (screenPosition.x - (width / 2) + xOffset*Screen.height * Camera.mainCamera.rect.height, Screen.height - screenPosition.y - (height / 2) - yOffset*Screen.height * Camera.mainCamera.rect.height, width, height), keyTexture);
						}
						else if (imageFile is GameObject)
						{
                            // This is for Tex2
							//Be careful:
							//The objcet have to be a GameObject (load resource only gave me a gameObject and no picture file)
							//in the LoadResource, the path must be inside quotations. In my case my snoopkey was inside UI folder
							//(load resource with: "snookkey2").
				
							//also the object must have a animation component (Animated Sprite Component)!
							AnimatedSpriteComponent sprite = (imageFile as GameObject).GetComponent<AnimatedSpriteComponent> ();
							
							// Both scale values reduce to snoopkeySize divided by the first
							// frame's width, e.g. 83 / 128 ≈ 0.65, so the sprite keeps its aspect
							// ratio.
							animatedSpriteSystem.DrawSprite2D (sprite, new Vector2 (screenPosition.x - sprite.TileWidth / 2, Screen.height - screenPosition.y - sprite.TileHeight / 2), new Vector2 (1.0f / sprite.SpriteTexture [0].width * snoopkeySize, 1.0f / sprite.SpriteTexture [0].height * snoopkeySize * sprite.SpriteTexture [0].height / sprite.SpriteTexture [0].width));
							animatedSpriteSystem.UpdateSpriteData (sprite);
						}
					}
				}
			}
		}
	}
	
	private void OnShowSnoopKeys (MynosEvent e)
	{
		// Only components present at this moment are drawn until the list is rebuilt.
		snoopKeys = new List<SnoopKeyComponent> (FindObjectsOfType (typeof(SnoopKeyComponent)) as SnoopKeyComponent[]);
	}
	
	private void OnHideSnoopKeys (MynosEvent e)
	{
		// A null list stops all drawing and also stops scene events from rebuilding it.
		snoopKeys = null;
	}
	
	private void OnActivateSnoopKeys (MynosEvent e)
	{
        // The payload must be a bool; any other type makes this cast throw.
        isActive = (bool)e.EventData;
	}
	
	private void OnSetHotspotActive (MynosEvent e)
	{
		hotspotsAreActive = (bool)e.EventData;
	}
	
	private void OnShowMenu (MynosEvent e)
	{
		isShowingMainMenu = (bool)e.EventData;
	}
	
	private void OnShowInventory (MynosEvent e)
	{
		isShowingInventory = (bool)e.EventData;
	}
	
	/// <summary>
	/// Rebuilds only when keys are currently shown, so a scene change never makes hidden keys
	/// appear.
	/// </summary>
	private void OnUpdateSnoopKeys (MynosEvent e)
	{
		if (snoopKeys != null)
		{
			snoopKeys = new List<SnoopKeyComponent> (FindObjectsOfType (typeof(SnoopKeyComponent)) as SnoopKeyComponent[]);
		}
	}
}
