/*
 * Runs the inventory folder panel. Open and Close act on the game's InventoryOpen variable and
 * slide the folder in or out, and Close deactivates the entity once the slide ends. The panel
 * shows one button per item of the character in currentActiveInvID, and those buttons turn clicks
 * into variable changes and queued engine events. Initialize must run first, because it sets the
 * static instance, finds the child objects and wires the buttons. OnUpdate runs each frame and
 * rebuilds through BuildInventory, which ends in ReArrangeItems, when the item count changes.
 * Textures are cached by name in itemTextures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.Collections;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;
using UnityEngine;

public class InventoryMediator : InventoryComponent
{
	/// <summary>
	/// Appended to an item name to find its hover image, as in "Default_Hover" for the fallback.
	/// </summary>
	private const string hoverSuffix = "_Hover";
	
	/// <summary>
	/// Set by Initialize and null before it runs, which is why InventoryStarter checks getInstance
	/// before calling OnUpdate.
	/// </summary>
	private static InventoryMediator instance;
	
	/// <summary>
	/// Divisor in BuildInventory and ReArrangeItems, so it must be at least 1. Zero throws
	/// DivideByZeroException as soon as any item is laid out.
	/// </summary>
	public int itemsPerColumn = 1;
	public float columnWidth = 1;
	public float columnStartX = 0f;
	public float itemHeight = 1;
	public float itemStartX = 0;
	public float itemStartY = 0;
	public float itemSlotWidth = 1;
	public float itemSlotHeight = 1;
	public float inventoryVolume = 1f;	// Volume of sounds from the inventory UI panel
	
	/// <summary>
	/// Compared with MainCharacterId and currentActiveInvID to pick tabs, textures and handlers.
	/// Its items are registered by the "ITM_AL_" variable prefix.
	/// </summary>
	public int joeId;
	/// <summary>
	/// Same role as joeId, with items registered by the "ITM_SF_" prefix.
	/// </summary>
	public int christineId;
	
	public AudioClip FadeInSound;
	public AudioClip FadeOutSound;
	public AudioClip ItemClickedSound;
	
	private MynosGame game;
	private InventorySystem inventorySystem;
	
	private MoveInOutHelper folderFader;
	private GameObject itemArea;
	private GuiTextureHelper folderTexture;
	
	private GuiButton joeCharacterButton;
	private GuiButton christineCharacterButton;
	private GUITexture joeCharacterTexture;
	private GUITexture christineCharacterTexture;
	
	private GuiButton joeInvButton;
	private GuiButton christineInvButton;
	private GuiTextureHelper christineInvButtonTexture;
	private GuiTextureHelper joeInvButtonTexture;
	/// <summary>
	/// Read from the two tab textures in Initialize. The handlers and BuildInventory only swap
	/// these two values between the tabs, so the shown inventory's tab comes to the front.
	/// </summary>
	private float depthBackInvButton;
	private float depthFrontInvButton;

	/// <summary>
	/// Character whose items are displayed. The tabs can set it to a non-main character, and Open
	/// resets it to the main one.
	/// </summary>
	private int currentActiveInvID;
	/// <summary>
	/// Last item count seen for currentActiveInvID. OnUpdate rebuilds the panel when the system
	/// reports another count.
	/// </summary>
	private int itemCount;

	/// <summary>
	/// A load that yields no Texture is stored as null through the "as" cast and is not requested
	/// again.
	/// </summary>
	private Dictionary<string, Texture> itemTextures;
	
	/// <summary>
	/// Sent as VariableName and VariableValue of ForceCursorTexture whenever no item is selected.
	/// </summary>
	private string defaultItemHoverCursorPrimary = "Use";
	private string defaultItemHoverCursorSecondary = "View";
	// Indicates whether the mouse has hovered over the inventory folder once.
	// This is necessary to avoid the inventory from closing on the /restart command in the demo version.
	// The inventory folder initially spawns under the mouse cursor in the demo version.
	private bool hoveredOnce;

	private InventoryMediator()
	{
	}
	
	/// <summary>
	/// Gets the mynos inventory script instance.
	/// </summary>
	/// <returns>Inventory</returns>
	public static InventoryMediator getInstance ()
	{
		// Returns null until Initialize has run.
		return instance;
	}
	
	/// <summary>
	/// Opens the inventory.
	/// </summary>
	public override void Open()
	{
		// Acts only while InventoryOpen is false, and it resets the shown inventory to the main
		// character before building.
		if(!game.VariableSystem.GetBoolValue(ReservedVariable.InventoryOpen.ToString()))
		{
			currentActiveInvID = game.GetComponent<CharacterSystem>().MainCharacterId;
			BuildInventory();
			// Stops any ExitInventory still running from an earlier Close, so it cannot deactivate
			// the entity after this slide-in.
			StopAllCoroutines();
			folderFader.FadeIn();

			// Cleared so that OnUpdate does not close the panel until the pointer has entered the
			// folder once.
			hoveredOnce = false;
			PlaySound(FadeInSound);
		}
	}
	
	/// <summary>
	/// Closes the inventory.
	/// </summary>
	public override void Close()
	{
		// Close() gets called when the scene is restarted.
		// At that time, "game" is already null.
		if(game != null && game.VariableSystem.GetBoolValue(ReservedVariable.InventoryOpen.ToString()))
		{
			PlaySound(FadeOutSound);
			
			// Unity cannot start a coroutine on an inactive object. In that case only the sound is
			// queued and no deactivation is queued.
			if(gameObject.activeInHierarchy)
			{
				StartCoroutine(ExitInventory());
			}
		}
	}
	
	/// <summary>
	/// Sets the lock on every child button. On unlock, the two character buttons stay locked while
	/// the inventory system disallows character switching.
	/// </summary>
	public override void Lock(bool doLock)
	{
		foreach(var button in GetComponentsInChildren<GuiButton>())
		{
			button.IsLocked = doLock;
			if(!doLock)
			{
				if(button == joeCharacterButton || button == christineCharacterButton)
				{
					button.IsLocked = !inventorySystem.CharacterSwitchEnabled;
				}
			}
		}
	}
	
	/// <summary>
	/// The two character buttons and the two tabs keep their mapping, and every other child button
	/// gets the flag. Item buttons created later copy MouseInverted in ReArrangeItems.
	/// </summary>
	public override void InvertMouseInput(bool reverted)
	{
		foreach(var button in GetComponentsInChildren<GuiButton>())
		{
			if(button != joeCharacterButton && button != joeInvButton && button != christineCharacterButton && button != christineInvButton)
			{
				button.mouseInverted = reverted;
			}
		}
	}
	
	/// <summary>
	/// Initializes the inventory.
	/// </summary>
	public void Initialize ()
	{
		// Open, OnUpdate and every handler depend on the references gathered here. The instance is
		// set first so getInstance works from this point on.
		instance = this;
		game = GameObject.Find ("GamePrefab").GetComponent<MynosGame>();
		inventorySystem = game.GetComponent<InventorySystem>();
		itemTextures = new Dictionary<string, Texture>();

		// Joe and Christine are hardcoded. the Playables can change during the game.
		GetItemTexture("Default");
		GetItemTexture("Default" + hoverSuffix);
		// Registers each int variable with the character's prefix so the inventory system can
		// count that character's items.
		AddItemsToWatch(joeId, "ITM_AL_");
		AddItemsToWatch(christineId, "ITM_SF_");
		currentActiveInvID = game.GetComponent<CharacterSystem>().MainCharacterId;
		// Seeds the count so the first OnUpdate only rebuilds after a real change.
		itemCount = inventorySystem.GetCurrentItemCount(currentActiveInvID);
		
		folderFader = transform.FindChild ("Folder").GetComponent<MoveInOutHelper>();
		
		itemArea = folderFader.gameObject.transform.FindChild("ItemArea").gameObject;
		folderTexture = itemArea.transform.FindChild ("FolderBack").GetComponent<GuiTextureHelper>();
		christineCharacterTexture = folderFader.gameObject.transform.FindChild ("ChristineCharacterButton").gameObject.guiTexture;
		christineCharacterButton = folderFader.gameObject.transform.FindChild("ChristineCharacterButton").gameObject.GetComponent<GuiButton>();
		joeCharacterTexture = folderFader.gameObject.transform.FindChild ("JoeCharacterButton").gameObject.guiTexture;
		joeCharacterButton = folderFader.gameObject.transform.FindChild("JoeCharacterButton").gameObject.GetComponent<GuiButton>();
		
		joeInvButton = folderTexture.gameObject.transform.FindChild ("JoeInvButton").gameObject.GetComponent<GuiButton>();
		joeInvButtonTexture = joeInvButton.gameObject.transform.FindChild ("ButtonTexture").GetComponent<GuiTextureHelper>();
		christineInvButton = folderTexture.gameObject.transform.FindChild ("ChristineInvButton").gameObject.GetComponent<GuiButton>();
		christineInvButtonTexture = christineInvButton.gameObject.transform.FindChild ("ButtonTexture").GetComponent<GuiTextureHelper>();
		// The scene's starting depths decide which value counts as back (the joeId tab) and which
		// as front (the christineId tab).
		depthBackInvButton = joeInvButtonTexture.depth;
		depthFrontInvButton = christineInvButtonTexture.depth;

		christineCharacterButton.SetOnClickAction(OnClickCharacterChangeChristine);
		joeCharacterButton.SetOnClickAction(OnClickCharacterChangeJoe);
		christineInvButton.SetOnClickAction(OnClickInvChangeChristine);
		joeInvButton.SetOnClickAction(OnClickInvChangeJoe);
		
		GuiButton helpButton = folderFader.gameObject.transform.FindChild ("HelpButton").gameObject.GetComponent<GuiButton>();
		helpButton.SetOnClickAction(OnClickHelp);
		
		GuiButton openMenuButton = folderFader.gameObject.transform.FindChild ("OpenMenuButton").gameObject.GetComponent<GuiButton>();
		openMenuButton.SetOnClickAction(OnClickOpenMenu);
		GuiButton openMenuOptions = folderFader.gameObject.transform.FindChild ("OpenMenuOptions").gameObject.GetComponent<GuiButton>();
		openMenuOptions.SetOnClickAction(OnClickOpenMenuOptions);
		GuiButton openMenuLoadSave = folderFader.gameObject.transform.FindChild ("OpenMenuLoadSave").gameObject.GetComponent<GuiButton>();
		openMenuLoadSave.SetOnClickAction(OnClickOpenMenuLoadSave);
	}

	/// <summary>
	/// Queues a switch only when joeId is not already the main character and the game is not
	/// paused. The event carries no target id.
	/// </summary>
	private void OnClickCharacterChangeJoe()
	{
		if(game.GetComponent<CharacterSystem>().MainCharacterId != joeId
			&& !game.Pause)
		{
			game.EventManager.QueueEvent(MynosActionType.SwitchCharacter);
		}
	}
	
	private void OnClickCharacterChangeChristine()
	{
		if(game.GetComponent<CharacterSystem>().MainCharacterId != christineId
			&& !game.Pause)
		{
			game.EventManager.QueueEvent(MynosActionType.SwitchCharacter);
		}
	}
	
	/// <summary>
	/// Changes only the displayed inventory, not the main character, then rebuilds the item buttons
	/// for it.
	/// </summary>
	private void OnClickInvChangeJoe()
	{
		if(currentActiveInvID != joeId)
		{
			joeInvButtonTexture.depth = depthFrontInvButton;
			christineInvButtonTexture.depth = depthBackInvButton;
			currentActiveInvID = joeId;
			ReArrangeItems();
		}
	}
	
	private void OnClickInvChangeChristine()
	{
		if(currentActiveInvID != christineId)
		{		
			joeInvButtonTexture.depth = depthBackInvButton;
			christineInvButtonTexture.depth = depthFrontInvButton;
			currentActiveInvID = christineId;
			ReArrangeItems();
		}
	}
	
	private void OnClickHelp()
	{
		if(!game.Pause)
		{
			game.EventManager.QueueEvent(new MynosEvent(MynosActionType.ShowInventoryHelp, true));
		}
	}
	
	/// <summary>
	/// Hides the inventory first. The delayed menu runs as a coroutine on the game because
	/// ExitInventory deactivates this entity, and a coroutine on a deactivated object stops.
	/// </summary>
	private void OnClickOpenMenu()
	{
		game.EventManager.QueueEvent(MynosActionType.ShowInventory, false, "InventoryMediator.OnClickOpenMenu");
		game.StartCoroutine(OpenMenuDelayed(MynosActionType.ShowMenu));
	}
	
	private void OnClickOpenMenuOptions()
	{
		game.EventManager.QueueEvent(MynosActionType.ShowInventory, false, "InventoryMediator.OnClickOpenMenu");
		game.StartCoroutine(OpenMenuDelayed(MynosActionType.ShowMenuOptions));
	}
	
	private void OnClickOpenMenuLoadSave()
	{
		game.EventManager.QueueEvent(MynosActionType.ShowInventory, false, "InventoryMediator.OnClickOpenMenu");
		game.StartCoroutine(OpenMenuDelayed(MynosActionType.ShowMenuLoadSave));
	}
	
	/// <summary>
	/// Locks the inventory for about one second of scaled time, counted down with Time.deltaTime
	/// frame by frame. It then unlocks and queues the requested menu event.
	/// </summary>
	private IEnumerator OpenMenuDelayed(MynosActionType menuAction)
	{
		float waitTime = 1.0f;
		game.EventManager.FireImmediately(MynosActionType.LockInventory, true, "InventoryMediator.OpenMenuDelayed");
		
		while(waitTime > 0)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		
		game.EventManager.FireImmediately(MynosActionType.LockInventory, false, "InventoryMediator.OpenMenuDelayed");
		game.EventManager.QueueEvent(menuAction, true, "InventoryMediator.OnClickOpenMenu");
	}
	
	/// <summary>
	/// Called each frame by InventoryStarter once the instance exists.
	/// </summary>
	public void OnUpdate()
	{
		int count = inventorySystem.GetCurrentItemCount(currentActiveInvID);
		// A count change, such as an item gained while the panel is open, rebuilds the columns and
		// buttons.
		if(itemCount != count)
		{
			itemCount = count;
			BuildInventory();
		}
		
		if(!inventorySystem.Locked)
		{
			// Closes once the pointer has left the folder, but only after it has hovered there
			// once and while the folder is not moving. This keeps the slide-in itself from closing
			// the panel.
			if(!folderTexture.IsHovered() && hoveredOnce && !folderFader.IsMoving())
			{
				game.EventManager.QueueEvent(MynosActionType.ShowInventory, false, "InventoryMediator.OnUpdate");
			} 
			if(!hoveredOnce && folderTexture.IsHovered())
			{
				hoveredOnce = true;
			}
			if(game.SystemManager.GetSystem<VariableSystem>().GetBoolValue(ReservedVariable.InventoryOpen.ToString()))
			{
				// The secondary button is the right one unless ReverseMouseButtons swaps it to the
				// left. Pressing it while the panel is open fires CombContOpened immediately.
				if((Input.GetMouseButtonDown(1)
					&& !game.SystemManager.GetSystem<InputSystem>().ReverseMouseButtons)
					||(Input.GetMouseButtonDown(0)
					&& game.SystemManager.GetSystem<InputSystem>().ReverseMouseButtons))
				{
					game.EventManager.FireImmediately(MynosActionType.CombContOpened, null, "InventoryMediator.OnUpdate");
				}
			}
		}
	}
	
	/// <summary>
	/// The prefix match uses StartsWith, so it is case-sensitive, and variables added after this
	/// call are not registered.
	/// </summary>
	private void AddItemsToWatch (int characterID, string prefix)
	{
		ISerializableDictionary<string, int> intVariables = game.VariableSystem.VariableTable.GetSerializedIntVariables();
		foreach(KeyValuePair<string, int> pair in intVariables)
		{
			string variable = pair.Key;
			if(variable.StartsWith(prefix))
			{
				inventorySystem.AddVariableToWatch(characterID, variable);
			}
		}
	}
	
	private void BuildInventory ()
	{
		int numColumns = 0;
		if(itemCount > 0)
		{
			// Rounds up with a minimum of three columns. For example, 7 items at 3 per column give
			// 7/3 = 2, plus 1 for the remainder, so 3 columns, and 2 items also give 3.
			numColumns = itemCount / itemsPerColumn + ((itemCount % itemsPerColumn) > 0 ? 1 : 0);// Round up!
		}
		if(numColumns < 3)
		{
			numColumns = 3;
		}

		christineCharacterButton.IsLocked = !inventorySystem.CharacterSwitchEnabled;
		joeCharacterButton.IsLocked = !inventorySystem.CharacterSwitchEnabled;
		
		Texture joeTexture = null;
		Texture chrisTexture = null;
		IAssetSystem assetSystem = game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
		if(assetSystem == null)
		{
			throw new Exception("No IAssetSystem initialized. Not able to load resources.");
		}
		if(joeId == game.GetComponent<CharacterSystem>().MainCharacterId)
		{
			joeTexture = assetSystem.LoadAssetByName("Inventory/INV-JOE_act_char1") as Texture;
			chrisTexture = assetSystem.LoadAssetByName("Inventory/INV-CHRISTINE_NONact_char1") as Texture;
		}
		else
		{
			joeTexture = assetSystem.LoadAssetByName("Inventory/INV-JOE_NONact_char1") as Texture;
			chrisTexture = assetSystem.LoadAssetByName("Inventory/INV-CHRIS_act_char0") as Texture;
		}
		joeCharacterTexture.texture = joeTexture;
		// Active and hover images always show each character in its active form, while the
		// inactive image follows the main-character state chosen above.
		joeCharacterButton.activeTexture = assetSystem.LoadAssetByName("Inventory/INV-JOE_act_char1") as Texture;
		joeCharacterButton.hoverTexture = assetSystem.LoadAssetByName("Inventory/INV-JOE_act_char1") as Texture;
		joeCharacterButton.inactiveTexture = joeTexture;
		joeCharacterButton.depthSensitive = true;
		christineCharacterTexture.texture = chrisTexture;
		christineCharacterButton.activeTexture = assetSystem.LoadAssetByName("Inventory/INV-CHRIS_act_char0") as Texture;
		christineCharacterButton.hoverTexture = assetSystem.LoadAssetByName("Inventory/INV-CHRIS_act_char0") as Texture;
		christineCharacterButton.inactiveTexture = chrisTexture;
		christineCharacterButton.depthSensitive = true;
		
		// Keeps the tab order matching currentActiveInvID after a rebuild.
		if(currentActiveInvID == christineId)
		{
			joeInvButtonTexture.depth = depthBackInvButton;
			christineInvButtonTexture.depth = depthFrontInvButton;
		}
		else
		{
			joeInvButtonTexture.depth = depthFrontInvButton;
			christineInvButtonTexture.depth = depthBackInvButton;
		}

		Vector3 itemPos = itemArea.transform.localPosition;
		// Widen the columns a bit depending on the screen's aspect ratio
		float originalAspectRatio = (16f/9f);
		float currentAspectRatio = (float)Screen.width/Screen.height;
		// At 16:9 the factor is 1. At 4:3 it is 1 + (1.778 - 1.333) * 0.75 ≈ 1.33, so the columns
		// widen by a third.
		float extraWidthCorrection = 1f + (originalAspectRatio - currentAspectRatio) * 0.75f; // All magic numbers intended
		
		// More columns push the item area further along x. With columnStartX 0, columnWidth 2,
		// three columns and 16:9, it sits at x = 6.
		itemPos = new Vector3(columnStartX + (numColumns * columnWidth * extraWidthCorrection), itemPos.y, itemPos.z);
		
		itemArea.transform.localPosition = itemPos;
		
		ReArrangeItems();
	}
	
	/// <summary>
	/// Rebuilds every item button from the inventory system's current name list for
	/// currentActiveInvID, with the handlers each button needs.
	/// </summary>
	private void ReArrangeItems ()
	{
		// Remove all existing inventory elements
		foreach(Transform child in itemArea.transform)
		{
			// Only direct children that carry a GuiButton are destroyed, so children without one
			// stay.
			if(child.gameObject.GetComponent<GuiButton>() != null)
			{
				Destroy(child.gameObject);
			}
		}
		
		List<string> itemNames = inventorySystem.GetCurrentItemNames(currentActiveInvID);
		if(itemNames != null)
		{
			for(int i = 0; i < itemNames.Count; i++)
			{
				// Declared inside the loop, so each lambda below captures its own item name.
				var itemName = itemNames[i];
				Texture t = GetItemTexture(itemName);
				Texture ht = GetItemTexture(itemName + hoverSuffix);
				
				if(t == null)
				{
					t = GetItemTexture("Default");
				}
				if(ht == null)
				{
					ht = GetItemTexture("Default" + hoverSuffix);
				}
				// No hover textures for items of a character that isn't the main character
				if(currentActiveInvID != game.GetComponent<CharacterSystem>().MainCharacterId)
				{
					// Setting the hover image to the normal one removes any visible hover change
					// for these items.
					ht = t;
				}
				// Fills columns from top to bottom. With 3 per column, i = 4 lands in column 1 at
				// row offset 3-1-1 = 1, and i = 0 lands at offset 2, the top.
				float posx = itemStartX + (itemSlotWidth * (i / itemsPerColumn));
				float posy = itemStartY + (itemSlotHeight * (itemsPerColumn - 1 - (i % itemsPerColumn)));// Flip Y sothat items are added from top to bottom
				float posz = 3;
				
				GameObject inventoryItem = AlcatrazGuiCreator.CreateButton(posx, posy, posz, true, false, true, 1, 1, itemHeight, 10f, 1200f, 0f, 0f, string.Empty, t, ht, t);
				inventoryItem.name = "Item_" + itemNames[i];
				inventoryItem.transform.parent = itemArea.transform;
				Vector3 pos = inventoryItem.transform.position;
				// After parenting, the world x is shifted by the folder's world x.
				pos.x += folderFader.gameObject.transform.position.x;
				inventoryItem.transform.position = pos;
				
				GuiButton button = inventoryItem.GetComponent<GuiButton>();
				button.reactsToRightClick = true;
				button.depthSensitive = true;
				button.clickRectCorrection = new Rect(0,0,1,1);
				button.IsLocked = inventorySystem.Locked;
				button.mouseInverted = inventorySystem.MouseInverted;
				
				// Only the main character's items get click and right-click handlers, while other
				// items only show hover text.
				if(currentActiveInvID == game.GetComponent<CharacterSystem>().MainCharacterId)
				{
					inventoryItem.GetComponent<GuiButton>().SetOnClickAction(() =>
					{
						if (!game.Pause)
						{
							// "None" means nothing is selected, and a click selects the item.
							// Clicking the selected item clears ItemActive and ItemToCombine and
							// restores the default cursor. Clicking another item sets
							// ItemToCombine and queues ItemCombined.
							if (game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()).Equals("None"))
							{
								// No item active
								game.VariableSystem.SetStringValue(ReservedVariable.ItemActive.ToString(), itemName);
								PlaySound(ItemClickedSound);
							}
							else if (game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()).Equals(itemName))
							{
								// Item already activated
								game.VariableSystem.SetStringValue(ReservedVariable.ItemActive.ToString(), "None");
								game.VariableSystem.SetStringValue (ReservedVariable.ItemToCombine.ToString(), "None");
							
								if (game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()).Equals("None"))
								{
									SetStringActionData cursorTextData = new SetStringActionData();
									cursorTextData.VariableName = defaultItemHoverCursorPrimary;
									cursorTextData.VariableValue = defaultItemHoverCursorSecondary;
									game.EventManager.QueueEvent(MynosActionType.ForceCursorTexture, cursorTextData, "InventoryMediator.ReArrangeItems");
								}
							}
							else
							{
								// Other item activated
								game.VariableSystem.SetStringValue (ReservedVariable.ItemToCombine.ToString(), itemName);
								game.EventManager.QueueEvent(MynosEventType.ItemCombined, null, "InventoryMediator.ReArrangeItems");
							}
						}
					});
					
					inventoryItem.GetComponent<GuiButton>().SetOnRightClickAction(() =>
					{
						// Speaks the item's text only when nothing is selected and the game is not
						// paused.
						if(game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()).Equals("None") && !game.Pause)
						{
							SpeakItemText (itemName);
						}
					});
				}
			
				inventoryItem.GetComponent<GuiButton>().SetOnHoverAction(() =>
				{
					// Matches child names under /Inventory/HoverTexts case-insensitively and uses
					// the first match. EqualLanguage picks the component's own Text, and otherwise
					// the message for its Id.
					GameObject hoverList = GameObject.Find("/Inventory/HoverTexts");
					string cursorText = string.Empty;
					foreach(Transform text in hoverList.transform)
					{
						if(text.gameObject.name.ToLower().Equals(itemName.ToLower ()))
						{
							if(game.EqualLanguage())
							{
								cursorText = text.gameObject.GetComponent<TextComponent>().Text;
							}
							else
							{
								int key = text.gameObject.GetComponent<TextComponent>().Id;
								cursorText = game.LanguageMessage(key);
							}
							break;
						}
					}
					
					if (!cursorText.Equals(string.Empty))
					{
						game.EventManager.QueueEvent(MynosActionType.ShowCursorText, cursorText, "InventoryMediator.ReArrangeItems");
					}
					else
					{
						Debug.LogError ("No cursor text found for inventory item: " + itemName);
						// With no hover text, the cursor image is left unchanged.
						return;
					}
					
					// The default cursor is forced only when nothing is selected and the main
					// character's inventory is shown.
					if (game.VariableSystem.GetStringValue(ReservedVariable.ItemActive.ToString()).Equals("None") 
							&& game.GetComponent<CharacterSystem>().MainCharacterId == currentActiveInvID)
					{
						SetStringActionData cursorTextData = new SetStringActionData();
						cursorTextData.VariableName = defaultItemHoverCursorPrimary;
						cursorTextData.VariableValue = defaultItemHoverCursorSecondary;
						game.EventManager.QueueEvent(MynosActionType.ForceCursorTexture, cursorTextData, "InventoryMediator.ReArrangeItems");
					}
				});
				
				inventoryItem.GetComponent<GuiButton>().SetOnLoseHoverAction(() =>
				{
					game.EventManager.QueueEvent(MynosActionType.RemoveCursorText, null, "InventoryMediator.ReArrangeItems");
					game.EventManager.QueueEvent(MynosActionType.ReleaseCursorTexture, null, "InventoryMediator.ReArrangeItems");
				});
			}
		}
	}
	
	/// <summary>
	/// The first request loads "Items/&lt;name&gt;" and caches it, and later requests return the
	/// cached value, null included. A missing asset system throws.
	/// </summary>
	private Texture GetItemTexture (string itemName)
	{
		if(!itemTextures.ContainsKey(itemName))
		{
			IAssetSystem assetSystem = game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
			if(assetSystem == null)
			{
				throw new Exception("No IAssetSystem initialized. Not able to load resources.");
			}
			itemTextures.Add(itemName, assetSystem.LoadAssetByName("Items/" + itemName) as Texture);
		}
		
		return itemTextures[itemName];
	}
	
	private IEnumerator ExitInventory()
	{
		// Starts the slide-out, waits until the folder stops moving, then queues deactivation of
		// this entity by its id.
		folderFader.FadeOut();
		
		// Wait until the current action has finished
		while (folderFader.IsMoving())
		{
			yield return null;
		}
			
		game.EventManager.QueueEvent(MynosActionType.DeactivateEntity, gameObject.GetComponent<EntityComponent>().EntityId, "InventoryMediator.ExitInventory");
	}

	/// <summary>
	/// Play an audio sound clip. Plays ONCE only.
	/// </summary>
	/// <param name="clip">Clip.</param>
	private void PlaySound (AudioClip clip)
	{
		// A missing clip only logs a warning, and a muted inventory queues nothing. Otherwise a
		// single non-looping 2D sound is queued by clip name at inventoryVolume.
		if(clip == null)
		{
			Debug.LogWarning("Inventory is missing an audio clip. Please add audioclips to the inventory.");
			return;
		}
		
		if(!inventorySystem.Muted)
		{
			SoundActionData soundData = new SoundActionData();
			soundData.ClipName = clip.name;
			soundData.Volume = inventoryVolume;
			soundData.Loop = false;
			game.EventManager.QueueEvent(MynosActionType.Play2DSound, soundData, "InventoryMediator.PlaySound");
		}
	}
	
	/// <summary>
	/// Speaks (using audios & subtitles) the item's text
	/// </summary>
	/// <param name="itemName">Name of the item.</param>
	private void SpeakItemText (string itemName)
	{
		// Only play the item text if the inventory isn't muted
		if (!inventorySystem.Muted)
		{
			// throw together the statements of the speeches and subtitles to play
			List<SpeechActionData> actions = new List<SpeechActionData>();
			
			// The main speech uses the item name as its sound and the main character as speaker.
			SpeechActionData mainAction = new SpeechActionData();
			actions.Add(mainAction);
			mainAction.SoundName = itemName;
			mainAction.EntityId = game.GetComponent<CharacterSystem>().MainCharacterId;
			
			// Get the entity representing the text
			GameObject speakTexts = GameObject.Find ("/Inventory/SpeakTexts");
			Transform textTransform = speakTexts.transform.FindChild(itemName);
			// Without a subtitle entity nothing is spoken, including any parallel parts.
			if(textTransform == null)
			{
				Debug.LogError ("No subtitles found for inventory item: " + itemName);
				return;
			}
			mainAction.TextEntityId = textTransform.GetComponent<EntityComponent>().EntityId;
			
			int parallelSpeechIndex = 1;
			// Appends parts named item_1, item_2 and so on until one is missing. With "Lamp",
			// "Lamp_1" and "Lamp_3", only Lamp and Lamp_1 play.
			while(true)
			{
				Transform otherSpeech = speakTexts.transform.FindChild(itemName + "_" + parallelSpeechIndex.ToString());
				if(otherSpeech == null)
				{
					break;
				}
				
				SpeechActionData parallelAction = new SpeechActionData();
				parallelAction.SoundName = itemName + "_" + parallelSpeechIndex.ToString();
				parallelAction.EntityId = mainAction.EntityId;
				parallelAction.TextEntityId = otherSpeech.GetComponent<EntityComponent>().EntityId;
				parallelAction.LoopAnimation = true;
				parallelAction.WaitBeforeNextAction = true;
				
				actions.Add(parallelAction);
				++parallelSpeechIndex;
			}
			
			StatementActionBlock speakStatement = new StatementActionBlock();
			speakStatement.SourceName = "InventoryMediator.SpeakItemText";
			// Input is ignored from before the first speech until after the last.
			speakStatement.ActionBlock.AddAction(new MynosEvent(MynosActionType.IgnoreAllInput, true));
			foreach(var action in actions)
			{
				speakStatement.ActionBlock.AddAction(new MynosEvent(MynosActionType.SpeakTextById, action));
			}
			speakStatement.ActionBlock.AddAction(new MynosEvent(MynosActionType.IgnoreAllInput, false));
							
			if(speakStatement.ActionBlock.ActionCount > 0)
			{
				StatementExecutor.ExecuteStatement(game, null, 0f, speakStatement);
			}
		}
	}
}
