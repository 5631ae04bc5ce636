/*
 * Draws the game's own mouse cursor with Unity's immediate-mode GUI, choosing each frame between
 * an item cursor, a single-texture cursor and a two-layer cursor. InitSystem loads the textures
 * into a shared name-keyed cache and subscribes handlers to game events. Those handlers only flip
 * flags or store forced textures. OnGUI then reads the flags, the hovered hotspot or local item
 * from InputSystem and the ItemActive variable to pick textures. Update recomputes the drawn size
 * that every draw method uses. Entries may be Texture2D or GameObjects carrying an
 * AnimatedSpriteComponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos;

internal class CursorSystem : MynosSystem
{	
	private const string hotspotDefault = "DefaultHotspot";
	private const string localItemDefault = "DefaultLocalItem";
	private const string itemDefault = "DefaultItem";
	private const string itemHoverSuffix = "_Hover";

	private string graphicsPath;
    private string itemGraphicsPath;
	private string hotspotgraphicsPath;
	private string localitemgraphicsPath;
	
	/// <summary>
	/// Side length in pixels of the square cursor, recomputed every frame by Update; it stays 0
	/// until the first Update runs.
	/// </summary>
	private int cursorSize = 0;
	
	/// <summary>
	/// Cache keyed by HotspotActionType names, the two default keys, item names and item names plus
	/// the hover suffix. Values may be null when an asset could not be loaded.
	/// </summary>
	private Dictionary<string,UnityEngine.Object> graphics;
	
	private bool hideCursor = false;
	private bool reverseMouseButtons = false;
	private bool userInteractionEnabled = true;
	private bool isShowingMainMenu = false;
	private bool isShowingDialogueOptions = false;
	private bool isInventoryLocked = false;
	/// <summary>
	/// Starts true so nothing is drawn until the first SceneChanged event arrives.
	/// </summary>
	private bool isLoadingLevel = true;
	
	private InputSystem inputSystem;
    private VariableSystem variableSystem;
	private AnimatedSpriteSystem animatedSpriteSystem;

	/// <summary>
	/// While true, the draw methods use forcedPrimaryTexture and forcedSecondaryTexture instead of
	/// hover-based textures. It is cleared by ReleaseCursorTexture, by SceneChanged, or by a failed
	/// load in OnForceCursorTexture.
	/// </summary>
	private bool forceTexture = false;
	private UnityEngine.Object forcedPrimaryTexture = null;
	private UnityEngine.Object forcedSecondaryTexture = null;
	
	private IAssetSystem assetSystem = null;
	
	public CursorSystem() : base()
	{
		
	}
	
	/// <summary>
	/// Setting the root also rebuilds the three subfolder paths used to load item, hotspot and
	/// local item graphics, so it must be assigned before any texture is loaded.
	/// </summary>
	public string GraphicsPath
	{
		get{return graphicsPath;}
		set
		{
			graphicsPath = value; 
            itemGraphicsPath = graphicsPath + "/Items/";
			hotspotgraphicsPath = graphicsPath + "/Hotspots/";
			localitemgraphicsPath = graphicsPath + "/LocalItems/";
		}
	}
	
	public int CursorSize
	{
		get{return cursorSize;}
	}
	
	public override void InitSystem(IGame game)
	{
		base.InitSystem(game);

		// The asset system is looked up first because LoadCursorTextures and OnForceCursorTexture
		// both load through it.
		assetSystem = Game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
		if (assetSystem == null)
		{
			throw new Exception("No IAssetSystem initialized. Not able to load resources.");
		}
		
		graphics = new Dictionary<string, UnityEngine.Object>();

		// The order matters: the paths must exist before LoadCursorTextures runs, and the cache
		// must already be created.
		GraphicsPath = "Cursors";
		LoadCursorTextures();

		// Hides the hardware cursor. The draw methods switch it back on only when the game has no
		// cursor texture.
		Screen.showCursor = false;

		inputSystem = Game.GetComponent<InputSystem>();
		variableSystem = Game.GetComponent<VariableSystem>();
		animatedSpriteSystem = Game.GetComponent<AnimatedSpriteSystem>();

		Game.EventManager.RegisterListener(MynosActionType.ReverseMouseButtons, OnReverseMouseButtons);
		Game.EventManager.RegisterListener(MynosActionType.ToggleMouseCursor, OnSwitchVisibility);
		Game.EventManager.RegisterListener(MynosActionType.DisableUserInteraction, OnDisableUserInteraction);
		Game.EventManager.RegisterListener(MynosActionType.EnableUserInteraction, OnEnableUserInteraction);
		Game.EventManager.RegisterListener(MynosEventType.MenuShowing, OnShowMenu);
		Game.EventManager.RegisterListener(MynosEventType.MenuShowing, OnShowMenu);
		Game.EventManager.RegisterListener(MynosEventType.DialogueShowing, OnDialogueShowing);
        Game.EventManager.RegisterListener(MynosActionType.LockInventory, OnLockInventory);
		Game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnChangeScene);
		Game.EventManager.RegisterListener(MynosEventType.SceneChanged, OnSceneChanged);
		Game.EventManager.RegisterListener(MynosActionType.ForceCursorTexture, OnForceCursorTexture);
        Game.EventManager.RegisterListener(MynosActionType.ReleaseCursorTexture, OnReleaseCursorTexture);
	}
	
	public void OnGUI ()
	{
		GUI.depth = 50;
		// Re-fetches InputSystem here if the lookup during InitSystem returned null.
		if (inputSystem == null)
		{
			inputSystem = Game.GetComponent<InputSystem>();
		}
		DrawCursor();
		GUI.depth = 0;
	}
	
	private void Update()
	{
		// Scales the cursor to a tenth of the main camera's viewport height. For example, a
		// 1080-pixel screen with a camera rect height of 1.0 gives (int)(1080 × 1.0 × 0.1) = 108.
		cursorSize = (int)(Screen.height * Camera.mainCamera.rect.height * 0.1f);
	}
	
	private void OnSwitchVisibility(Zallelia.Mynos.MynosEvent e)
	{
		hideCursor = !hideCursor;
	}
	
	private void OnReverseMouseButtons(MynosEvent e)
	{
		reverseMouseButtons = (bool)e.EventData;
	}
	
	private void OnDisableUserInteraction(Zallelia.Mynos.MynosEvent e)
	{
		userInteractionEnabled = false;
		// Besides blocking the cursor, disabling interaction also asks for running events to stop.
		Game.EventManager.QueueEvent(MynosActionType.StopCurrentEvents);
	}
	
	private void OnEnableUserInteraction(Zallelia.Mynos.MynosEvent e)
	{
		userInteractionEnabled = true;
	}
	
	private void OnShowMenu(MynosEvent e)
	{
		isShowingMainMenu = (bool)e.EventData;
		if (isShowingMainMenu)
		{
			// Opening the menu drops any item held on the cursor.
			Game.EventManager.QueueEvent(MynosActionType.ResetActiveItem, -1);
		}
    }

    private void OnDialogueShowing(MynosEvent e)
	{
		isShowingDialogueOptions = (bool)e.EventData;
		if (isShowingDialogueOptions)
		{
			Game.EventManager.QueueEvent(MynosActionType.ResetActiveItem, -1);
		}

	}

    private void OnLockInventory(MynosEvent e)
    {
        isInventoryLocked = (bool)e.EventData;
    }

	private void OnChangeScene(MynosEvent e)
	{
		isLoadingLevel = true;
	}
	
	private void OnSceneChanged(MynosEvent e)
	{
		isLoadingLevel = false;
		forceTexture = false;
    }

    private void OnForceCursorTexture(MynosEvent e)
	{
		SetStringActionData data = (SetStringActionData)e.EventData;
		
		// VariableName names the primary texture and VariableValue names the secondary texture.
		// Both are loaded from the Hotspots folder.
		forcedPrimaryTexture = assetSystem.LoadAssetByName(hotspotgraphicsPath + data.VariableName);
		if (Game.UseTwoClickCursor)
		{
			forcedSecondaryTexture = assetSystem.LoadAssetByName(hotspotgraphicsPath + data.VariableValue);
		}
		else
		{
			forcedSecondaryTexture = null;
		}
		if (forcedPrimaryTexture != null)
			forceTexture = true;
		else
		{
			forceTexture = false;
			Debug.LogError("Error forcing cursor texture, not able to locate resource: " + hotspotgraphicsPath + data.VariableName);
		}
		// In two-click mode, a named secondary texture that cannot be found cancels the whole
		// force, even if the primary texture loaded.
		if (Game.UseTwoClickCursor && forcedSecondaryTexture == null && data.VariableValue != string.Empty)
		{
			forceTexture = false;
			Debug.LogError("Error forcing secondary cursor texture, not able to locate resource: " + hotspotgraphicsPath + data.VariableValue);
		}
	}

    private void OnReleaseCursorTexture(MynosEvent e)
	{
		forceTexture = false;
    }

    private void DrawCursor()
	{
		// The cursor is drawn when it is both visible and interactive, or when the main menu is
		// open with the inventory unlocked, or when dialogue options are shown. In every case,
		// nothing is drawn while a level is loading.
		if((!hideCursor && userInteractionEnabled) || ((isShowingMainMenu && !isInventoryLocked) || isShowingDialogueOptions))
		{		
			if (!isLoadingLevel)
			{
				// The ItemActive variable holds "None" when no item is held; any other value is
				// treated as an item name.
				if (variableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()).Equals("None"))
				{
					if (Game.UseTwoClickCursor)
					{
						DrawTwoClickCursor();
					}
					else
					{
						DrawSingleClickCursor();
					}
				}
				else
				{
					DrawItemCursor();
				}
			}
		}
	}
	
	private void DrawTwoClickCursor()
	{
		// The hardware cursor is shown only when the game defines no cursor texture.
		Screen.showCursor = (Game.CursorTexture == null);

		UnityEngine.Object primary = null;
		UnityEngine.Object secondary = null;
		
		if (forceTexture)
		{
			if (forcedSecondaryTexture != null)
			{
				primary = forcedPrimaryTexture;
				secondary = forcedSecondaryTexture;
			}
			else
			{
				// A force without a secondary texture falls back to single-click drawing. Primary
				// and secondary stay null here, so the paired draw below is skipped.
				DrawSingleClickCursor();
			}
		}
		else if (inputSystem.HoveredHotspot != null)
		{
			if (inputSystem.HoveredHotspot.AlwaysDrawSingleClickCuror)
			{
				DrawSingleClickCursor();
			}
			else
			{
				UnityEngine.Object selectTexture = null;
				// The secondary layer is chosen in this order: the hotspot's own secondary
				// texture, then the cached Select graphic, then the game's secondary texture.
				if (inputSystem.HoveredHotspot.OptionalSecondaryHoverTexture != null)
				{
					selectTexture = inputSystem.HoveredHotspot.OptionalSecondaryHoverTexture;
				}
				else
				{
					graphics.TryGetValue(HotspotActionType.Select.ToString(),out selectTexture);
				}
				if (selectTexture != null)
				{
					secondary = selectTexture;
				}
				else
				{
					secondary = Game.SecondaryCursorTexture;
				}

				UnityEngine.Object texture = null;
				if (inputSystem.HoveredHotspot.OptionalHoverTexture != null)
				{
					texture = inputSystem.HoveredHotspot.OptionalHoverTexture;
				}
				else
				{
					graphics.TryGetValue(inputSystem.HoveredHotspot.Action.ToString(),out texture);
				}
				
				// For the Select action, or when no texture was found for the action, the primary
				// layer falls back to the game's default cursor.
				if (inputSystem.HoveredHotspot.Action == HotspotActionType.Select || texture == null)
				{
					primary = Game.CursorTexture;
				}
				else
				{
					primary =  texture;
				}
			}
		}
		else if (inputSystem.HoveredLocalItem != null)
		{		
            UnityEngine.Object selectTexture = null;
			graphics.TryGetValue(HotspotActionType.Select.ToString(),out selectTexture);
			if (selectTexture != null)
			{
				secondary = selectTexture;
			}
			else
			{
				secondary = Game.SecondaryCursorTexture;
			}
			
			UnityEngine.Object texture = null;
            if (inputSystem.HoveredLocalItem.OptionalHoverTexture != null)
            {
                texture = inputSystem.HoveredLocalItem.OptionalHoverTexture;
            }
            else
            {
                // The cache holds only HotspotActionType names, the defaults and items. A local
                // item action therefore finds a texture only if its name matches one of those
                // keys.
                graphics.TryGetValue(inputSystem.HoveredLocalItem.Action.ToString(), out texture);
            }
			
			if (inputSystem.HoveredLocalItem.Action == LocalItemActionType.View || texture == null)
			{
				primary = Game.CursorTexture;
			}
			else
			{
				primary =  texture;
			}
		}
		else
		{
			secondary = Game.SecondaryCursorTexture;
			primary = Game.CursorTexture;
		}
		
		// Both layers must be present for anything to be drawn. The secondary is drawn first so
		// that the primary is painted over it.
		if (secondary != null && primary != null)
		{
			if (Game.ClickWithCenterOfCursor)
			{
				DrawCursorCentered(secondary);
				DrawCursorCentered(primary);
			}
			else
			{
				DrawCursorAtCorner(secondary);
				DrawCursorAtCorner(primary);
			}
		}
	}
	
	private void DrawSingleClickCursor()
	{
		UnityEngine.Object texture = null;
		
		if (forceTexture)
		{
			texture = forcedPrimaryTexture;
		}		
		else if (inputSystem.HoveredHotspot != null && Game.CursorTexture != null)
		{
			Screen.showCursor = false;
			if (inputSystem.HoveredHotspot.OptionalHoverTexture != null)
			{
				texture = inputSystem.HoveredHotspot.OptionalHoverTexture;
			}
			else
			{
				graphics.TryGetValue(inputSystem.HoveredHotspot.Action.ToString(),out texture);
			}
			
			if (texture == null)
			{
				// The indexer is used because LoadCursorTextures always adds the default keys,
				// though their values may be null.
				texture = graphics[hotspotDefault];
			}
		}
		else if (inputSystem.HoveredLocalItem != null && Game.CursorTexture != null)
		{
			Screen.showCursor = false;
			if (inputSystem.HoveredLocalItem.OptionalHoverTexture != null)
			{
				texture = inputSystem.HoveredLocalItem.OptionalHoverTexture;
			}
			else
			{
				graphics.TryGetValue(inputSystem.HoveredLocalItem.Action.ToString(),out texture);
			}

			if (texture == null)
			{
				texture = graphics[localItemDefault];
			}
		}
		else if (Game.CursorTexture != null)
		{
			Screen.showCursor = false;
			texture = Game.CursorTexture;
		}
		else
		{
			Screen.showCursor = true;
		}
		
		if (texture != null)
		{
			if (Game.ClickWithCenterOfCursor)
			{
				DrawCursorCentered(texture);
			}
			else
			{
				DrawCursorAtCorner(texture);
			}
		}
	}
	
	private void DrawItemCursor()
	{
		string item = variableSystem.GetStringValue(ReservedVariable.ItemActive.ToString());
		// Loads the item's normal and hover assets the first time the item is seen. Later frames
		// skip the load because the key is already cached.
		LoadItemTexture(item);
		if (inputSystem.HoveredHotspot != null)
		{			
			UnityEngine.Object texture = null;
			graphics.TryGetValue(item + itemHoverSuffix,out texture);
			if (texture == null)
			{
				texture = graphics[itemDefault + itemHoverSuffix];
			}
			if (Game.ClickWithCenterOfCursor)
			{
				DrawCursorCentered(texture);
			}
			else
			{
				DrawCursorAtCorner(texture);
			}
		}
		else
		{
			UnityEngine.Object texture = null;
			graphics.TryGetValue(item,out texture);
			if (texture == null)
			{
				texture = graphics[itemDefault];
			}
			if (Game.ClickWithCenterOfCursor)
			{
				DrawCursorCentered(texture);
			}
			else
			{
				DrawCursorAtCorner(texture);
			}
		}
		
		// The game's item overlay is placed by cursor mode, not by ClickWithCenterOfCursor: at the
		// corner in two-click mode and centred otherwise.
		if (Game.ItemCursorTexture != null)
		{
			if (Game.UseTwoClickCursor)
			{
				DrawCursorAtCorner(Game.ItemCursorTexture);
			}
			else
			{
				DrawCursorCentered(Game.ItemCursorTexture);
			}
		}
	}
	    /// <summary>
	    /// Draws a Texture2D, or an animated sprite GameObject, as a cursorSize square centred on
	    /// the mouse. GUI coordinates run downward, so the y value is flipped from
	    /// Input.mousePosition. For example, with cursorSize 108 and the mouse at (500, 300) on a
	    /// 1080-pixel screen, the square starts at (446, 726).
	    /// </summary>
	    void DrawCursorCentered(UnityEngine.Object cursorTextureObject)
	{
		if (cursorTextureObject is Texture2D)
		{
			GUI.DrawTexture(new Rect(	Input.mousePosition.x - cursorSize/2, 
										Screen.height - Input.mousePosition.y - cursorSize/2, 
										cursorSize, 
										cursorSize), 
							cursorTextureObject as Texture2D);
		}
		else if (cursorTextureObject is GameObject)
		{
			GameObject go = (cursorTextureObject as GameObject);
			AnimatedSpriteComponent asc = go.GetComponent<AnimatedSpriteComponent>();
			if (asc != null)
			{
				go.transform.position = new Vector3(	Input.mousePosition.x - CursorSize / 2,
														Screen.height - Input.mousePosition.y - CursorSize / 2,
														0f);
				Texture2D t = asc.SpriteTexture[0];
				// Scales both axes by cursorSize divided by the texture width, because the height
				// factor cancels out. This keeps the sprite's aspect ratio with a width of
				// cursorSize; for example, 108 / 64 = 1.6875 on each axis for a 64×32 frame.
				go.transform.localScale = new Vector3(1f / t.width * cursorSize, 1f / t.height * cursorSize * t.height / t.width, 1f);
				animatedSpriteSystem.DrawSprite2D(asc, go);
				// When UpdateSpriteData returns true during a force, a release action is queued,
				// which clears forceTexture through OnReleaseCursorTexture.
				if (animatedSpriteSystem.UpdateSpriteData(asc) && forceTexture)
				{
					Game.EventManager.QueueEvent(MynosActionType.ReleaseCursorTexture, null, "CursorSystem.DrawCursorCentered");
				}
			}
		}
		
	}

	void DrawCursorAtCorner(UnityEngine.Object cursorTextureObject)
	{
		
		if (cursorTextureObject is Texture2D)
		{
			// The top-left corner sits at the mouse point, with y flipped for GUI space.
			Rect cursorRect = new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, cursorSize, cursorSize);

			if (reverseMouseButtons)
			{
				// With reversed buttons, the width becomes −cursorSize (for example, 108 − 216 =
				// −108), so the rectangle reaches leftward from the pointer.
				cursorRect.width = cursorRect.width - 2 * cursorSize;
			}

			GUI.DrawTexture(cursorRect, cursorTextureObject as Texture2D);
		}
		else if (cursorTextureObject is GameObject)
		{
			GameObject go = (cursorTextureObject as GameObject);
			AnimatedSpriteComponent asc = go.GetComponent<AnimatedSpriteComponent>();
			if (asc != null)
			{
				go.transform.position = new Vector3(	Input.mousePosition.x,
														Screen.height - Input.mousePosition.y,
														0f);
				Texture2D t = asc.SpriteTexture[0];
				go.transform.localScale = new Vector3(1f / t.width * cursorSize, 1f / t.height * cursorSize * t.height / t.width, 1f);
				animatedSpriteSystem.DrawSprite2D(asc, go);
				if (animatedSpriteSystem.UpdateSpriteData(asc) && forceTexture)
				{
					Game.EventManager.QueueEvent(MynosActionType.ReleaseCursorTexture, null, "CursorSystem.DrawCursorAtCorner");
				}
			}
		}
	}
	
	/// <summary>
	/// Caches one asset per HotspotActionType name, plus the hotspot and local item defaults. Any
	/// animated sprites are then reset to frame 0 at the current time, and finally the default item
	/// and its hover variant are loaded.
	/// </summary>
	private void LoadCursorTextures()
	{
		string[] hotspotActions = Enum.GetNames(typeof(HotspotActionType));
		foreach (string action in hotspotActions)
		{
			UnityEngine.Object texture = assetSystem.LoadAssetByName(hotspotgraphicsPath + action);
			
			graphics.Add(action, texture);
		}
		
		UnityEngine.Object defaultTexture = assetSystem.LoadAssetByName(hotspotgraphicsPath + hotspotDefault);
		graphics.Add(hotspotDefault,defaultTexture);
		graphics.Add(localItemDefault, assetSystem.LoadAssetByName(localitemgraphicsPath + localItemDefault));
		
		foreach (KeyValuePair<string, UnityEngine.Object> kv in graphics)
		{
			if (kv.Value is GameObject)
			{
				AnimatedSpriteComponent asc = (kv.Value as GameObject).GetComponent<AnimatedSpriteComponent>();
				asc.LastUpdateTime = Time.time;
				asc.CurrentFrame = 0;
			}
		}
		LoadItemTexture(itemDefault);
	}
	
	/// <summary>
	/// Adds both the item's asset and its hover asset under two keys. Only the hover asset gets its
	/// animation reset here.
	/// </summary>
	void LoadItemTexture(string itemName)
	{
		if (!graphics.ContainsKey(itemName))
		{
            UnityEngine.Object texture = assetSystem.LoadAssetByName(itemGraphicsPath + itemName);
			graphics.Add(itemName, texture);
			itemName += itemHoverSuffix;
			texture = assetSystem.LoadAssetByName(itemGraphicsPath + itemName);
			if (texture is GameObject)
			{
				AnimatedSpriteComponent asc = (texture as GameObject).GetComponent<AnimatedSpriteComponent>();
				asc.LastUpdateTime = Time.time;
				asc.CurrentFrame = 0;
			}			
			
			graphics.Add(itemName, texture);
		}
	}
}
