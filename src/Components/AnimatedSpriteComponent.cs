using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A flip-book sprite: its frames are tiles of one or more textures, shown at a frame rate.
/// </summary>
public class AnimatedSpriteComponent : MonoBehaviour {

    public List<Texture2D> SpriteTexture = new List<Texture2D>();
    public string PathOfFirstFile;
    public Vector2 TileCount = new Vector2(1, 1);
    public int FrameCount = 1;
    public float FramesPerSecond = 25f;
    public bool LoopAnimation;
    public bool In3DSpace;
    public bool IsPaused;
    public float ResumeTime;
    public float LastUpdateTime;

    private int currentFrame;

    // After its last frame the animation starts again at the first one.
    public int CurrentFrame {
        get { return currentFrame; }
        // FrameCount must be at least 1, because 0 makes % throw. With 8 frames, setting 9 gives
        // 1. A negative value stays negative.
        set { currentFrame = value % FrameCount; }
    }

    public float TileWidth {
        // The size comes from the first texture only, which must exist. A texture 512 wide with 4
        // columns gives 128.
        get { return SpriteTexture[0].width / TileCount.x; }
    }

    public float TileHeight {
        get { return SpriteTexture[0].height / TileCount.y; }
    }
}
