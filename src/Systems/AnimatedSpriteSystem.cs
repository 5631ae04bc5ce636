/*
 * Animates sprite-sheet sprites frame by frame and draws them, either through the immediate-mode
 * GUI or by shifting the texture offset on a mesh's material. Event handlers registered in
 * InitSystem add, pause, hide or clear entries in visibleSprites, and OnGUI advances and draws
 * each entry. Frames are laid out row by row in tile grids across one or more textures, which are
 * loaded by numbered path as frames reach them. A non-looping sprite that passes its last frame is
 * removed, and an AnimatedSpriteEnded event is queued with its entity ID.
 */
using System.Collections.Generic;

using UnityEngine;

using Zallelia.Mynos;
using Zallelia.Mynos.EventData;

internal class AnimatedSpriteSystem : MynosSystem {

    /// <summary>
    /// Sprites currently animated and drawn, keyed by entity ID. Being in this table is what makes
    /// a sprite visible, and entries leave through RemoveSprite or the Clear on scene change.
    /// </summary>
    private Dictionary<int, GameObject> visibleSprites = new Dictionary<int, GameObject>();

    public AnimatedSpriteSystem() {}

    public override void InitSystem(IGame game) {
        base.InitSystem(game);

        // Until these registrations run, no sprite can enter visibleSprites, so nothing is
        // animated or drawn.
        Game.EventManager.RegisterListener(MynosActionType.ShowAnimatedSprite, OnShowSprite);
        Game.EventManager.RegisterListener(MynosActionType.PauseAnimatedSprite, OnPauseSprite);
        Game.EventManager.RegisterListener(MynosActionType.ChangeScene, OnSceneChange);
    }

    /// <summary>
    /// Updates and draws every sprite that's visible
    /// </summary>
    public void OnGUI() {
        // Updating before drawing means each pass draws the frame just advanced. A sprite that
        // finished in this pass is already removed and is not drawn.
        UpdateVisibleSprites();
        DrawSprites();
    }

    /// <summary>
    /// Updates every sprite that's visible
    /// </summary>
    private void UpdateVisibleSprites() {
        // Finished sprites are gathered here and removed after the loop, because RemoveSprite
        // deletes from visibleSprites, and changing a Dictionary while enumerating it throws
        // InvalidOperationException.
        Dictionary<int, AnimatedSpriteComponent> finishedSprites = new Dictionary<int, AnimatedSpriteComponent>();
        foreach (KeyValuePair<int, GameObject> entry in visibleSprites) {
            AnimatedSpriteComponent spriteComponent = entry.Value.GetComponent<AnimatedSpriteComponent>();
            if (UpdateSpriteData(spriteComponent) && !spriteComponent.LoopAnimation) {
                finishedSprites.Add(entry.Key, spriteComponent);
                // The event carries the entity ID, so the sprite object must also hold an
                // EntityComponent.
                Game.EventManager.QueueEvent(MynosEventType.AnimatedSpriteEnded, spriteComponent.gameObject.GetComponent<EntityComponent>().EntityId, "AnimatedSpriteSystem.UpdateVisibleSprites");
            }
        }
        foreach (KeyValuePair<int, AnimatedSpriteComponent> entry in finishedSprites) {
            RemoveSprite(entry.Key, entry.Value);
        }
	}

    /// <summary>
    /// Updates a sprite's data
    /// </summary>
    /// <param name="spriteComponent">The sprite's component</param>
    /// <returns>True if the sprite's animation has reached its end</returns>
    public bool UpdateSpriteData(AnimatedSpriteComponent spriteComponent) {
        bool reachedAnimationEnd = false;
        // A ResumeTime of 0 means the pause has no timeout and lasts until a show event unpauses
        // the sprite. Otherwise it is an absolute Time.time set by OnPauseSprite.
        if (spriteComponent.IsPaused && spriteComponent.ResumeTime != 0f && Time.time >= spriteComponent.ResumeTime) {
            spriteComponent.IsPaused = false;
        }
        // Advances at most one frame per call, once more than 1/FramesPerSecond seconds have
        // passed since the last advance; at 12 fps that is about 0.083 s. With FramesPerSecond 0
        // the interval is float infinity, so the frame never advances.
        if (!spriteComponent.IsPaused && Time.time - spriteComponent.LastUpdateTime > 1f / spriteComponent.FramesPerSecond) {
            // The end is reported on the step that moves past the last frame: with FrameCount 8,
            // CurrentFrame 7 gives 8 >= 8, so the method returns true and CurrentFrame becomes 8.
            if (spriteComponent.CurrentFrame + 1 >= spriteComponent.FrameCount) {
                reachedAnimationEnd = true;
            }
            spriteComponent.CurrentFrame++;
            spriteComponent.LastUpdateTime = Time.time;
        }
        return reachedAnimationEnd;
    }

    /// <summary>
    /// Draws all visible sprites in their respective space
    /// </summary>
    private void DrawSprites() {
        foreach (KeyValuePair<int, GameObject> entry in visibleSprites) {
            AnimatedSpriteComponent spriteComponent = entry.Value.GetComponent<AnimatedSpriteComponent>();
            if (spriteComponent.In3DSpace) {
                DrawSprite3D(spriteComponent, entry.Value, entry.Value.transform.FindChild("Visualization").gameObject);
            } else {
                DrawSprite2D(spriteComponent, entry.Value);
            }
        }
    }

    /// <summary>
    /// Draws a 2D sprite
    /// </summary>
    /// <param name="spriteComponent">The sprite's component</param>
    /// <param name="spriteObject">The sprite's game object</param>
    public void DrawSprite2D(AnimatedSpriteComponent spriteComponent, GameObject spriteObject) {
        DrawSprite2D(spriteComponent,
            new Vector2(spriteObject.transform.position.x, spriteObject.transform.position.y),
            new Vector2(spriteObject.transform.localScale.x, spriteObject.transform.localScale.y)
        );
    }


    /// <summary>
    /// Draws a 2D sprite
    /// </summary>
    /// <param name="spriteComponent">The sprite's component</param>
    /// <param name="position">The sprite's position</param>
    /// <param name="scale">The sprite's scale</param>
    public void DrawSprite2D(AnimatedSpriteComponent spriteComponent, Vector2 position, Vector2 scale) {
        // The frame number selects both the texture and the tile within it. With TileCount 4 by 4,
        // frame 17 gives 16 tiles per texture and texture index 1.
        int tilesPerTexture = (int)(spriteComponent.TileCount.x * spriteComponent.TileCount.y);
        int currentTextureIndex = spriteComponent.CurrentFrame / tilesPerTexture;
        // The source rect is in normalized coordinates with the origin at the bottom, so rows
        // count down from the top. For 4 by 4 and frame 17, column 17 % 4 = 1 gives x 0.25. Row
        // (int)(4.25 % 4) = 0 gives y 0.75, and the size is 0.25 by 0.25.
        Rect source = new Rect(
            spriteComponent.CurrentFrame % spriteComponent.TileCount.x / spriteComponent.TileCount.x,
            (1f - 1 / spriteComponent.TileCount.y) - (int)(spriteComponent.CurrentFrame / spriteComponent.TileCount.x % spriteComponent.TileCount.y) / spriteComponent.TileCount.y,
            1f / spriteComponent.TileCount.x, 1f / spriteComponent.TileCount.y
        );
        if (LoadTextureIfNeed(spriteComponent, currentTextureIndex)) {
            // Pixel tile size comes from the first texture, so the drawn size assumes every
            // texture in the set has the same dimensions.
            Vector2 tileSize = new Vector2(spriteComponent.SpriteTexture[0].width / spriteComponent.TileCount.x, spriteComponent.SpriteTexture[0].height / spriteComponent.TileCount.y);
            Rect destination = new Rect(position.x, position.y, tileSize.x * scale.x, tileSize.y * scale.y);
            GUI.DrawTextureWithTexCoords(destination, spriteComponent.SpriteTexture[currentTextureIndex], source);
        } else {
            Debug.LogError("Can not load a texture for " + spriteComponent.name);
        }
	}

    /// <summary>
    /// Draws a 3D sprite
    /// </summary>
    /// <param name="spriteComponent">The sprite's component</param>
    /// <param name="spriteObject">The sprite's game object</param>
    /// <param name="spriteVisualization">The object that holds the mesh renderer responsible for the visualization</param>
    public void DrawSprite3D(AnimatedSpriteComponent spriteComponent, GameObject spriteObject, GameObject spriteVisualization) {
        int currentTextureIndex = (int)(spriteComponent.CurrentFrame / (spriteComponent.TileCount.x * spriteComponent.TileCount.y));
        if (LoadTextureIfNeed(spriteComponent, currentTextureIndex)) {
            // sharedMaterial is shared by every renderer using that material, so the texture,
            // scale and offset set here show on all of them.
            if (spriteVisualization.renderer.sharedMaterial.mainTexture != spriteComponent.SpriteTexture[currentTextureIndex]) {
                spriteVisualization.renderer.sharedMaterial.mainTexture = spriteComponent.SpriteTexture[currentTextureIndex];
            }
            // The scale narrows the material to one tile, and the offset below picks which tile
            // using the same arithmetic as the 2D source rect.
            spriteVisualization.renderer.sharedMaterial.mainTextureScale = new Vector2(1f / spriteComponent.TileCount.x, 1f / spriteComponent.TileCount.y);
            Vector2 offset = new Vector2(
                spriteComponent.CurrentFrame % spriteComponent.TileCount.x / spriteComponent.TileCount.x,
                (1f - 1 / spriteComponent.TileCount.y) - (int)(spriteComponent.CurrentFrame / spriteComponent.TileCount.x % spriteComponent.TileCount.y) / spriteComponent.TileCount.y
            );
            spriteVisualization.renderer.sharedMaterial.mainTextureOffset = offset;
        } else {
            Debug.LogError("Can not load a texture for " + spriteComponent.name);
        }
    }

    public void ForcePreload(AnimatedSpriteComponent component) {
        // Loads every texture up to the one holding frame index FrameCount. With FrameCount 20 and
        // 4 by 4 tiles, 20 / 16 = 1.25 gives index 1, so textures 0 and 1 are loaded.
        int currentTextureIndex = (int)(component.FrameCount / (component.TileCount.x * component.TileCount.y));
        LoadTextureIfNeed(component, currentTextureIndex);
    }

    /// <summary>
    /// Makes sure the texture at the given index is loaded
    /// </summary>
    /// <param name="spriteComponent">The sprite's component</param>
    /// <param name="textureIndex">The texture's index</param>
    /// <returns>True if a texture is loaded</returns>
    private bool LoadTextureIfNeed(AnimatedSpriteComponent spriteComponent, int textureIndex) {
        IAssetSystem assetSystem = Game.SystemManager.GetSystemDerivedFrom<IAssetSystem>();
        // A list holding a single null entry is treated as empty, so loading starts at the first
        // file.
        if (spriteComponent.SpriteTexture.Count == 1 && spriteComponent.SpriteTexture[0] == null) {
            spriteComponent.SpriteTexture.Clear();
        }
        // The file number is the text after the last underscore of PathOfFirstFile; int.Parse
        // throws if that text is not a number.
        string frameNumber = spriteComponent.PathOfFirstFile.Split('_')[spriteComponent.PathOfFirstFile.Split('_').Length - 1];
        // A leading zero marks zero-padded numbering. For a path ending "_01", startAt is 1, and
        // the loop requests "_01" to "_09", then "_10"; at most one zero is ever added.
        bool hasDecimalPoints = frameNumber.StartsWith("0") && frameNumber.Length > 1;
        int startAt = int.Parse(frameNumber);
        // Textures load in order until textureIndex exists, with texture k read from number k +
        // startAt.
        while (spriteComponent.SpriteTexture.Count < textureIndex + 1) {
            string path = spriteComponent.PathOfFirstFile.Substring(0, spriteComponent.PathOfFirstFile.Length - frameNumber.Length);
            if (hasDecimalPoints && spriteComponent.SpriteTexture.Count + startAt < 10) {
                path += "0";
            }
            path += spriteComponent.SpriteTexture.Count + startAt;
            Texture2D texture = assetSystem.LoadAssetByName(path) as Texture2D;
            if (texture != null) {
                spriteComponent.SpriteTexture.Add(texture);
            } else {
                // On a missing asset, the textures already loaded stay in the list, and the next
                // call retries the same number.
                return false;
            }
            MeshRenderer renderer = spriteComponent.GetComponentInChildren<MeshRenderer>();
            // A child mesh whose shared material has no texture yet receives the first texture.
            if (renderer != null && renderer.sharedMaterial.mainTexture == null) {
                renderer.sharedMaterial.mainTexture = spriteComponent.SpriteTexture[0];
            }
        }
        return true;
    }

    /// <summary>
    /// Makes a sprite visible or not visible - sets its current frame to 0
    /// </summary>
    /// <param name="e">The event</param>
    private void OnShowSprite(MynosEvent e) {
        // Int is the entity ID, FirstBool chooses show or hide, and SecondBool sets looping. Both
        // showing and hiding restart at frame 0.
        IntBoolBoolData evData = e.EventData as IntBoolBoolData;
        GameObject spriteObject = Game.EntitySystem.GetEntity(evData.Int);
        if (spriteObject != null && spriteObject.GetComponent<AnimatedSpriteComponent>() != null) {
            AnimatedSpriteComponent spriteComponent = spriteObject.GetComponent<AnimatedSpriteComponent>();
            spriteObject.GetComponent<AnimatedSpriteComponent>().CurrentFrame = 0;
            if (evData.FirstBool) {
                // Showing an already visible sprite unpauses and restarts it rather than adding it
                // again, which Dictionary.Add would reject.
                if (visibleSprites.ContainsKey(evData.Int)) {
                    spriteComponent.IsPaused = false;
                } else {
                    if (spriteComponent.In3DSpace) {
                        spriteObject.SetActive(true);
                    }
                    visibleSprites.Add(evData.Int, spriteObject);
                }
                // Resetting LastUpdateTime keeps frame 0 on screen for a full frame interval.
                spriteComponent.LastUpdateTime = Time.time;
                spriteComponent.LoopAnimation = evData.SecondBool;
            } else {
                RemoveSprite(evData.Int, spriteComponent);
            }
        }
    }

    /// <summary>
    /// Pauses a object's animation if it's visible
    /// </summary>
    /// <param name="e">The event</param>
    private void OnPauseSprite(MynosEvent e) {
        // Float is a pause duration in seconds, and 0 pauses until a show event. Sprites that are
        // not visible are ignored.
        IntFloatData evData = e.EventData as IntFloatData;
        GameObject sprite;
        if (visibleSprites.TryGetValue(evData.Int, out sprite)) {
            AnimatedSpriteComponent spriteComponent = sprite.GetComponent<AnimatedSpriteComponent>();
            spriteComponent.IsPaused = true;
            spriteComponent.ResumeTime = evData.Float;
            if (spriteComponent.ResumeTime != 0f) {
                // Turns the duration into an absolute time: a 2 second pause at Time.time 10 gives
                // ResumeTime 12.
                spriteComponent.ResumeTime += Time.time;
            }
        }
        
    }

    /// <summary>
    /// Removes all visible sprites from the system - if they are a 3D sprite - deactivate it
    /// </summary>
    /// <param name="e">The event</param>
    private void OnSceneChange(MynosEvent e) {
        // Iterates over a copy because RemoveSprite deletes from visibleSprites during the loop.
        Dictionary<int, GameObject> spritesInScene = new Dictionary<int, GameObject>(visibleSprites);
        foreach (KeyValuePair<int, GameObject> entry in spritesInScene) {
            RemoveSprite(entry.Key, entry.Value.GetComponent<AnimatedSpriteComponent>());
        }
        visibleSprites.Clear();
	}

    /// <summary>
    /// 3D objects are deactivated, while 2D sprites simply stop being drawn once they leave
    /// visibleSprites. Frame and pause are reset, but ResumeTime is left as it was.
    /// </summary>
    private void RemoveSprite(int id, AnimatedSpriteComponent component) {
        if (component.In3DSpace) {
            component.gameObject.SetActive(false);
        }
        component.CurrentFrame = 0;
        component.IsPaused = false;
        visibleSprites.Remove(id);
    }
}
