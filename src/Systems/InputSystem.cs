/*
 * Turns Unity mouse, keyboard and scroll-wheel input into queued engine events once per frame.
 * InitSystem loads the watched keys from XML settings and registers listeners whose handlers set
 * the flags that gate UpdateSystem: ignore-all, scene change, interaction enabled, hotspot active,
 * held-key events and reversed buttons. When interaction is enabled and the game is not paused,
 * UpdateSystem raycasts from the mouse and picks one hit. It tracks the hovered hotspot and local
 * item, queuing hover and cursor-text events only when they change. It then routes clicks by that
 * hover state and by the reserved variables for the active inventory item and the clicked local
 * item.
 */
using System.Collections.Generic;
using UnityEngine;

using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Systems.Input;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.Util;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;

public class InputSystem : MynosSystem
{
    /// <summary>
    /// Colliders on objects with this tag are dropped from the raycast hits, so they can never
    /// become the clicked object or a hovered target.
    /// </summary>
    public const string raycastIgnoreTag = "IgnoreRaycast";

	//double click time in seconds
	private const float DoubleClickTime = 0.5f;
    /// <summary>
    /// While true, UpdateSystem only advances the click timer and queues no events at all,
    /// including keys and wheel.
    /// </summary>
    private bool ignoreInputCompletely = false;
	/// <summary>
	/// Only gates KeyPressed events for held keys; KeyDown and KeyUp are queued either way.
	/// </summary>
	private bool keyPressedEventEnabled = false;
	/// <summary>
	/// Seconds since the last primary click; UpdateSystem adds deltaTime every frame and resets it
	/// on a click, so it can be compared with DoubleClickTime.
	/// </summary>
	private float timeLastLeftClick = 0;


	/// <summary>
	/// Whenever this is null, UpdateSystem falls back to Camera.main, so assigning null reverts to
	/// the main camera.
	/// </summary>
	public Camera HotSpotRayCastCamera { get; set; }

	private bool debug = false;
	public bool Debug
	{
		get { return debug; }
		set { debug = value; }
	}

	private float debugObjectLifetime = 3f;
	public float DebugObjectLifetime
	{
		get { return debugObjectLifetime; }
		set { debugObjectLifetime = value; }
	}

	private bool hotspotActive = true;
	private bool localItemActive = true;
	/// <summary>
	/// Hotspot under the cursor, read by click routing; several handlers clear it so that the next
	/// frame re-evaluates the hover and queues its events again.
	/// </summary>
	private HotspotComponent hoveredHotspot = null;
	private LocalItemComponent hoveredLocalItem = null;
	private VariableSystem variableSystem;

	/// <summary>
	/// Filled in InitSystem; only these keys are polled each frame.
	/// </summary>
	List<KeyCode> keyCodes = new List<KeyCode>();
	public int KeyCount
	{
		get
		{
			return this.keyCodes.Count;
		}
	}

	/// <summary>
	/// When true, mouse button 1 takes the primary role and button 0 the secondary one.
	/// </summary>
	public bool ReverseMouseButtons { get; set; }
	public HotspotComponent HoveredHotspot
	{
		get { return this.hoveredHotspot;}
	}
	public LocalItemComponent HoveredLocalItem
	{
		get { return this.hoveredLocalItem; }
	}

    /// <summary>
    /// Screen position of the last single click; a double click needs an exact match, and it is
    /// zeroed after a double click.
    /// </summary>
    Vector3 positionLastLeftClick = new Vector3();
    bool userInteractionEnabled = true;

    private bool isChangingScene = false;


    /// <summary>
    /// While any of these reports hover, UpdateSystem returns early for that frame; the list is
    /// emptied on ChangeScene.
    /// </summary>
    private List<GuiButton> registeredButtons = new List<GuiButton>();

    public override void InitSystem(Zallelia.Mynos.IGame game)
	{
        base.InitSystem(game);

		var inputSettings = XmlPersistence.ReadXmlFromFile<InputSettings>(InputSettings.PathToInputSettings, true);

		// Only entries mapped to true are watched.
		foreach (var kvp in inputSettings.KeyCodes)
		{
			if (kvp.Value)
			{
				this.keyCodes.Add(kvp.Key);
			}
			 
		}

		this.variableSystem = this.Game.GetComponent<VariableSystem>();

        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.ChangeScene, OnChangeScene);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosEventType.SceneChanged, OnSceneChanged);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.ReverseMouseButtons, OnReverseMouseButtons);
		Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.SetHotspotActive, SetHotspotActive);
		Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.SetHotspotReachable, SetHotspotReachable);
		Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.DisableUserInteraction, OnDisableUserInteraction);
		Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.EnableUserInteraction, OnEnableUserInteraction);
		Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.IgnoreAllInput, this.OnIgnoreAllInput);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.ShowMenu, this.OnShowMenu);
        Game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.EnableKeyPressedEvent, OnKeyPressedEvent);

		// Without a settings system ReverseMouseButtons keeps its default false; missing "User"
		// settings fall back to the defaults.
		var settingsSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();

		if (settingsSystem != null)
		{
			var settings = settingsSystem.GetUserSettings<MynosGameSettings>("User");

			if (settings == null)
			{
				settings = settingsSystem.GetDefaultSettings();
			}

			this.ReverseMouseButtons = settings.GetInvertMouseButtons();
		}
    }

	public override void UpdateSystem(float deltaTime)
	{
		if (this.HotSpotRayCastCamera == null)
		{
			this.HotSpotRayCastCamera = Camera.main;
		}

		this.timeLastLeftClick += deltaTime;

		// During a scene change nothing is processed, not even keys or the wheel.
		if (!ignoreInputCompletely && !isChangingScene)
		{
			// This early return also skips key polling and the scroll wheel for the frame.
			foreach(var b in registeredButtons)
			{
				if (b != null && b.IsHovered())
				{
					return;
				}
			}

			// When interaction is disabled or the game is paused, the else branch queues plain
			// click events with no raycast and no hover tracking.
			if (userInteractionEnabled && !Game.Pause)
			{
				var mouseClickData = new MouseClickData();
				mouseClickData.ScreenPosition = new Vector2F(Input.mousePosition.x, Input.mousePosition.y);

				var ray = HotSpotRayCastCamera.ScreenPointToRay(Input.mousePosition);

				if (Debug)
				{
					UnityEngine.Debug.DrawLine(ray.origin, ray.GetPoint(HotSpotRayCastCamera.far), Color.blue, this.DebugObjectLifetime);
				}


				
                // RaycastAll gives hits in no guaranteed order, hence the nearest-hit search
                // below.
                var hits = Physics.RaycastAll(ray, HotSpotRayCastCamera.far);


				var newHits = new List<RaycastHit>();

				// Click data keeps the unfiltered hits, because they are assigned before
				// filtering.
				mouseClickData.RayCastHits = hits;

				foreach (var hit in hits)
				{
					if (hit.collider.enabled && !(hit.collider.gameObject.tag.Equals(raycastIgnoreTag)))
					{
						newHits.Add(hit);
					}
				}

				hits = newHits.ToArray();

				if (hits != null && hits.Length >= 1)
				{
					var closestHit = hits[0];

					foreach (var hit in hits)
					{
						if (hit.distance < closestHit.distance)
						{
							closestHit = hit;
						}
					}

					// A reachable hotspot anywhere along the ray beats any nearer non-hotspot, and
					// the nearest hotspot wins. Example: a wall at 2 with hotspots at 5 and 4
					// gives 5 first (no hotspot yet), then 4 because 4 < 5.
					if (Game.CheckHotspotsBehindObjects)
					{
						bool hotspotHit = false;
						foreach (var hit in hits)
						{
							var hotspotComponent = hit.collider.gameObject.GetComponentAtParents<HotspotComponent>();

							if (hotspotComponent != null && hotspotComponent.ReachAbleHotspot && (!hotspotHit || hit.distance < closestHit.distance))
							{
								closestHit = hit;
								hotspotHit = true;
							}
						}
					}

					mouseClickData.WorldPosition = closestHit.point.ToMynosVector();
                    mouseClickData.ClickedObject = closestHit.collider.gameObject;

					if (hotspotActive)
					{
						var hotspotComponent = closestHit.collider.gameObject.GetComponentAtParents<HotspotComponent>();

						// Hotspots is not active anymore
						if (hotspotComponent != hoveredHotspot)
						{
							if (hotspotComponent != null && hotspotComponent.ReachAbleHotspot)
							{
								var textcomponent = hotspotComponent.gameObject.GetComponent<TextComponent>();

								hoveredHotspot = hotspotComponent;
								// When EqualLanguage is true, the component's text is shown
								// directly; otherwise it is looked up by its Id.
								if (Game.EqualLanguage())
								{
									Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.ShowCursorText, textcomponent.Text);
								}
								else
								{
									Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.ShowCursorText, Game.LanguageMessage(textcomponent.Id));
								}
								Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HotspotHovered, hotspotComponent.EntityId);
							}
							else
							{
								// The hover is cleared only when TriggeringHotspot is not -1; at
								// -1 the previous hotspot stays hovered even though the cursor
								// left it.
								if (variableSystem.GetIntValue(ReservedVariable.TriggeringHotspot.ToString()) != -1)
								{
									hoveredHotspot = null;

									Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.RemoveCursorText);
									Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HotspotHovered, -1);
								}
								
							}
						}
					}


					if (localItemActive)
					{
						var localItemComponent = closestHit.collider.gameObject.GetComponentAtParents<LocalItemComponent>();

						// LocalItem is not active anymore
						if (localItemComponent != hoveredLocalItem)
						{

							if (localItemComponent != null && localItemComponent.ReachAbleLocalItem)
							{
								var textcomponent = localItemComponent.gameObject.GetComponent<TextComponent>();

								hoveredLocalItem = localItemComponent;
								if (Game.EqualLanguage())
								{
									Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.ShowCursorText, textcomponent.Text);
								}
								else
								{
									Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.ShowCursorText, Game.LanguageMessage(textcomponent.Id));
								}
								Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.LocalItemHovered, localItemComponent.EntityId);
							}
							else
							{
								// Leaving a local item always clears it, with no LocalItemHovered
								// event.
								hoveredLocalItem = null;
								Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.RemoveCursorText);
							}
						}
					}	
				}
				else
				{
					// With both targets set, only the hotspot is cleared this frame; the local
					// item is cleared on the next frame with no hits. WorldPosition then falls
					// back to the mouse's screen position.
					if (hoveredHotspot != null)
					{
						Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.RemoveCursorText);

						hoveredHotspot = null;
					}
					else if (hoveredLocalItem != null)
					{
						Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.RemoveCursorText);

						hoveredLocalItem = null;
					}

					mouseClickData.WorldPosition = Input.mousePosition.ToMynosVector();
				}

				// "None" means no inventory item is active and -1 means no local item is selected;
				// the routing below depends on both.
				var currInvItem = variableSystem.GetStringValue(ReservedVariable.ItemActive.ToString());
				var curLocalItem = variableSystem.GetIntValue(ReservedVariable.LocalItemClicked.ToString());

				// Primary-click test: the primary button, or, when UseTwoClickCursor is off,
				// either button. Example: not reversed, two-click off, right click enters here and
				// also the secondary block below, so both are handled.
				if ((Input.GetMouseButtonDown(0) && !ReverseMouseButtons) || (Input.GetMouseButtonDown(1) && ReverseMouseButtons) || (Input.GetMouseButtonDown(1) && !ReverseMouseButtons && !Game.UseTwoClickCursor) || (Input.GetMouseButtonDown(0) && ReverseMouseButtons && !Game.UseTwoClickCursor))
				{
					// Within 0.5 s at the exact same screen position, this becomes a double click
					// and skips all item routing.
					if (this.timeLastLeftClick <= DoubleClickTime && Input.mousePosition.Equals(positionLastLeftClick))
					{
						Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.DoubleLeftMouseClick, mouseClickData);
						positionLastLeftClick = new Vector3();
					}
					else
					{
						// With nothing selected, a click hits the hotspot, selects the hovered
						// local item, or is a plain click.
						if (currInvItem.Equals("None") && curLocalItem.Equals(-1))
						{
							if (hoveredHotspot != null)
							{
								Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HotspotClicked, hoveredHotspot.EntityId);
							}
							else if (hoveredLocalItem != null)
							{
								variableSystem.SetIntValue(ReservedVariable.ItemActive.ToString(), -1);
								variableSystem.SetIntValue(ReservedVariable.LocalItemClicked.ToString(), hoveredLocalItem.EntityId);
								Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.LocalItemClicked, hoveredLocalItem.EntityId);
							}
							else
							{
								Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.LeftMouseClick, mouseClickData);
							}
						}
						else if (hoveredHotspot != null && !currInvItem.Equals("None"))
						{
							Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HotspotClickedWithItem, hoveredHotspot.EntityId);
						}
						else if (hoveredHotspot != null && !curLocalItem.Equals(-1))
						{
							var usedLocalItem = variableSystem.GetIntValue(ReservedVariable.LocalItemClicked.ToString());
							Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HotspotClickedWithLocalItem, usedLocalItem);
						}
						else if (hoveredLocalItem != null)
						{
							variableSystem.SetStringValue(ReservedVariable.ItemActive.ToString(), "None");
							variableSystem.SetIntValue(ReservedVariable.LocalItemClicked.ToString(), hoveredLocalItem.EntityId);
							Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.LocalItemClicked, hoveredLocalItem.EntityId);
						}
						else if (hoveredLocalItem == null && !curLocalItem.Equals(-1))
						{
							variableSystem.SetIntValue(ReservedVariable.LocalItemClicked.ToString(), -1);
							variableSystem.SetStringValue(ReservedVariable.ItemActive.ToString(), "None");

							Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.LeftMouseClick, mouseClickData);
						}

						positionLastLeftClick = Input.mousePosition;
					}

					this.timeLastLeftClick = 0;
				}
				// Secondary click: with no inventory item, a hovered hotspot under the two-click
				// cursor gets the secondary event; otherwise RightMouseClick is queued. With an
				// item active, the item is reset first and RightMouseClick is still queued.
				if ((Input.GetMouseButtonDown(1) && !ReverseMouseButtons) || (Input.GetMouseButtonDown(0) && ReverseMouseButtons))
				{
                    
					if (currInvItem.Equals("None"))
					{
						if (hoveredHotspot != null && Game.UseTwoClickCursor)
						{
							Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.HotspotClickedSecondary, hoveredHotspot.EntityId);
						}
						else
						{
							Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.RightMouseClick, mouseClickData);
						}
					}
					else
					{
                        Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.ResetActiveItem);
                        Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.RightMouseClick, mouseClickData);
					}
				}

				//Middle click
				if (Input.GetMouseButtonDown(2))
				{
					Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MiddleMouseClick, mouseClickData);
				}
			}
			else
			{
				// Without a raycast, this click data carries only the screen position, and hover
				// state is left untouched.
				var mouseClickData = new MouseClickData();
				mouseClickData.ScreenPosition = new Vector2F(Input.mousePosition.x, Input.mousePosition.y);



				if ((Input.GetMouseButtonDown(0) && !ReverseMouseButtons) || (Input.GetMouseButtonDown(1) && ReverseMouseButtons) || (Input.GetMouseButtonDown(1) && !ReverseMouseButtons && !Game.UseTwoClickCursor) || (Input.GetMouseButtonDown(0) && ReverseMouseButtons && !Game.UseTwoClickCursor))
				{
					if (this.timeLastLeftClick <= DoubleClickTime && Input.mousePosition.Equals(positionLastLeftClick))
					{
						Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.DoubleLeftMouseClick, mouseClickData);
						positionLastLeftClick = new Vector3();
					}
					else
					{
						Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.LeftMouseClick, mouseClickData);
						positionLastLeftClick = Input.mousePosition;
						this.timeLastLeftClick = 0;
					}

				}
				if ((Input.GetMouseButtonDown(1) && !ReverseMouseButtons) || (Input.GetMouseButtonDown(0) && ReverseMouseButtons))
				{
					Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.RightMouseClick, mouseClickData);
				}

				//Middle click
				if (Input.GetMouseButtonDown(2))
				{
					Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MiddleMouseClick, mouseClickData);
				}
			}

			// The else-if chain means a key's first frame queues only KeyDown, never KeyPressed.
			foreach (KeyCode key in this.keyCodes)
			{
				//pressed
				if (Input.GetKeyDown(key))
				{
					Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.KeyDown, key);
				}
				//continuously
				else if (Input.GetKey(key) && keyPressedEventEnabled)
				{
					Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.KeyPressed, key);
				}
				//released
				else if (Input.GetKeyUp(key))
				{
					Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.KeyUp, key);
				}

			}

			//Mouse Wheel
			var mouseWheelScaleFactor = 10;

			// Example: an axis value of 0.25 scales to 2.5 and is sent as 2. A value of 0.05
			// scales to 0.5 and still queues an event, carrying 0.
			var scroll = Input.GetAxis("Mouse ScrollWheel") * mouseWheelScaleFactor;
			if (scroll < 0)
			{

				Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MouseWheelDown, (int)Mathf.Abs(scroll));
			}
			else if (scroll > 0)
			{

				Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MouseWheelUp, (int)scroll);
			}
		}
	}

    /// <summary>
    /// Duplicates are not checked; the list is cleared on ChangeScene, so buttons must register
    /// again in the new scene.
    /// </summary>
    public void RegisterButton(GuiButton button)
    {
        registeredButtons.Add(button);
    }

	
	/// <summary>
	/// Input stays suppressed from here until SceneChanged arrives.
	/// </summary>
	void OnChangeScene(Zallelia.Mynos.MynosEvent e)
	{
        registeredButtons.Clear();
		isChangingScene = true;
    }

	void OnSceneChanged(Zallelia.Mynos.MynosEvent e)
	{
		isChangingScene = false;
	}

    void OnReverseMouseButtons(Zallelia.Mynos.MynosEvent e)
    {
        // The payload must be a bool, or the cast throws.
        this.ReverseMouseButtons = (bool)e.EventData;
    }

	/// <summary>
	/// Disabling hides cursor text and drops the hover; re-enabling restores nothing until the next
	/// hover change.
	/// </summary>
	void SetHotspotActive(Zallelia.Mynos.MynosEvent e)
	{
		this.hotspotActive = (bool)e.EventData;
		if (!this.hotspotActive)
		{
			Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.RemoveCursorText);
			this.hoveredHotspot = null;
		}
	}

	/// <summary>
	/// The payload is ignored; clearing the hover makes the next frame re-evaluate the hotspot
	/// under the cursor.
	/// </summary>
	void SetHotspotReachable(Zallelia.Mynos.MynosEvent e)
	{
		this.hoveredHotspot = null;
	}

	/// <summary>
	/// Only the hotspot hover is dropped; the local item hover and any cursor text are left as they
	/// are.
	/// </summary>
	void OnDisableUserInteraction(Zallelia.Mynos.MynosEvent e)
	{
		this.hoveredHotspot = null;
        userInteractionEnabled = false;
	}

	void OnEnableUserInteraction(Zallelia.Mynos.MynosEvent e)
	{
        userInteractionEnabled = true;
	}

	private void OnIgnoreAllInput(Zallelia.Mynos.MynosEvent e)
	{
        ignoreInputCompletely = (bool)e.EventData;
	}

    /// <summary>
    /// Only the hovered hotspot is cleared, so the hotspot under the cursor is re-evaluated on the
    /// next processed frame.
    /// </summary>
    private void OnShowMenu(Zallelia.Mynos.MynosEvent e)
    {
        this.hoveredHotspot = null;
    }


    /// <summary>
    /// The bool payload turns KeyPressed events for held keys on or off.
    /// </summary>
    private void OnKeyPressedEvent(Zallelia.Mynos.MynosEvent e)
    {
        keyPressedEventEnabled = (bool)e.EventData;
    }
    


}
