/*
 * Shows a short pop-up above the main character for each item the player receives. OnAddItem loads
 * the item's texture and queues an inactive GUITexture. UpdateSystem releases at most one queued
 * texture every two seconds to VisualizeItemRoutine, which places it over the character's head,
 * fades and enlarges it for two seconds, then destroys it.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.Triggers;

/// <summary>
/// Loads and Positions the sprites of incoming items.
/// </summary>
class IncomingItemVisualizationSystem : MynosSystem
{
    #region fields
    //Values that determine the look of the item view.
    private const float itemHeight = 0.1f;
    /// <summary>
    /// Fraction of the capsule collider height added above the character position to place the
    /// pop-up.
    /// </summary>
    private const float colliderHeightMultiplier = 1.0f;

    /// <summary>
    /// Seconds between two pop-ups, so several items added at once appear one after another.
    /// </summary>
    private const float countDownValue = 2f;

    private const float fadeOutValue = 2f;
    /// <summary>
    /// Scale factor applied each frame during the fade; at 60 frames per second the two-second fade
    /// runs about 120 frames, giving 1.005^120 ≈ 1.82 times the starting size.
    /// </summary>
    private const float fadeOutScaleGrowths = 1.005f;
    #endregion

    #region playerVariables
    private List<GUITexture> itemTexturesQueue;
    private float countDownToNextItem;
    #endregion

    #region InitialMethods
    public IncomingItemVisualizationSystem()
    {
    }

    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);

        itemTexturesQueue = new List<GUITexture>();

        Game.EventManager.RegisterListener(MynosActionType.AddItem, OnAddItem);
    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
        // Counts down toward the next release. If it runs out while the queue is empty it stays at
        // or below zero, so the next item to arrive shows on the next update.
        if (countDownToNextItem > 0)
        {
            countDownToNextItem -= dt;
        }
        else
        {
            if(itemTexturesQueue.Count > 0)
            {
                StartCoroutine("VisualizeItemRoutine", itemTexturesQueue[0]);
                itemTexturesQueue.RemoveAt(0);

                countDownToNextItem = countDownValue;
            }
        }
    }
    #endregion

    #region ItemDecisionMade
    /// <summary>
    /// Listenes to and responds, when an item has been added to the players inventory.
    /// </summary>
    /// <param name="e">An event containing the name of the added item.</param>
    private void OnAddItem(MynosEvent e)
    {
        string itemName = e.EventData as string;
        Texture itemTexture = Resources.Load("Items/" + itemName) as Texture;
        // Items with no texture under Resources/Items are not shown.
        if(itemTexture == null)
        {
            return;
        }

        GameObject textureObject = new GameObject();
        textureObject.name = "Visualization of " + itemName;
        textureObject.layer = LayerMask.NameToLayer("UI");

        textureObject.AddComponent<GUITexture>();
        textureObject.guiTexture.texture = itemTexture;
        itemTexturesQueue.Add(textureObject.guiTexture);
        // Kept inactive until its turn in the queue comes.
        textureObject.SetActive(false);
    }

    private IEnumerator VisualizeItemRoutine(GUITexture texture)
    {
        int mainCharacterID = Game.VariableSystem.GetIntValue(ReservedVariable.MainCharacter.ToString());
        GameObject mainCharacterObject = Game.EntitySystem.GetEntity(mainCharacterID);
        
        // Without a main character entity, the queued texture is discarded.
        if(mainCharacterObject == null)
        {
            Destroy(texture.gameObject);
            yield break;
        }

        Vector3 worldPosition = mainCharacterObject.transform.position;
        worldPosition.y += (mainCharacterObject.collider as CapsuleCollider).height*colliderHeightMultiplier;
        Vector3 screenPosInPixels = Camera.mainCamera.WorldToScreenPoint(worldPosition);

        // Dividing pixel coordinates by screen size gives the 0 to 1 coordinates that a
        // GUITexture's position uses.
        float xPos = screenPosInPixels.x/Screen.width;
        float yPos = screenPosInPixels.y/Screen.height;

        //height of the viewport * itemHeight
        float calculatedItemHeight = itemHeight*Camera.mainCamera.rect.height;
        // Width is scaled by screen height over width so the texture stays square on screen, e.g.
        // at 1920x1080 with a full-height camera rect, a height of 0.1 gives a width of 0.05625.
        float calculatedItemWidth = calculatedItemHeight*Screen.height/Screen.width;
        texture.gameObject.transform.position = new Vector3(xPos, yPos, 0);
        texture.gameObject.transform.localScale = new Vector3(calculatedItemWidth, calculatedItemHeight, 1f);
        texture.gameObject.SetActive(true);

        float fadeOutTimer = fadeOutValue;
        while(fadeOutTimer > 0f)
        {
            fadeOutTimer -= Time.deltaTime;
            // Alpha falls linearly from 1 to 0 as the timer runs down.
            texture.color = new Color(texture.color.r, texture.color.g, texture.color.b, fadeOutTimer/fadeOutValue);
            texture.gameObject.transform.localScale *= fadeOutScaleGrowths;
            yield return null;
        }
        Destroy(texture.gameObject);
    }
    #endregion
}
