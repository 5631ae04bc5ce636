using System;
using Zallelia.Mynos;

/// <summary>
/// Base class for all Mynos game systems
/// </summary>
public abstract class MynosSystem : UnityEngine.MonoBehaviour, ISystem{
    /// <summary>
    /// Base class for all Mynos game systems
    /// </summary>
    
    private MynosGame game;
    ///The game the system belongs to
    public MynosGame Game {
        // Stays null until InitSystem succeeds.
        get {
            return this.game;
        }
    }

    protected bool loadingFromSaveGame = false;
    public bool LoadingFromSaveGame {
        get {
            return this.loadingFromSaveGame;
        }
        set {
            loadingFromSaveGame = value;
        }
    }

    #region ISystem Members
    /// <summary>
    /// Update method of the ISystem interface
    /// </summary>
    /// <param name="dt">Time in seconds since the last frame.</param>
    public virtual void UpdateSystem(float dt) {
        // do nothing ...
    }

    /// <summary>
    /// Initialize method of the ISystem interface.
    /// </summary>
    /// <param name="game">The IGame object to the system belongs to (aka Mynos game object).</param>
    public virtual void InitSystem(IGame game) {
        // Null is checked first so it raises ArgumentNullException instead of the type-mismatch
        // error below.
        if(game == null) {
            throw new ArgumentNullException("game");
        }
        // Any IGame that is not a MynosGame is rejected here, so Game only ever holds a Mynos
        // game.
        MynosGame mGame = game as MynosGame;
        if(mGame == null) {
            throw new ArgumentException("Mynos systems can only work on the Mynos game.");
        }
        this.game = mGame;
    }

    /// <summary>
    /// Returns the name of the system.
    /// </summary>
    /// <returns>System name.</returns>
    public override string ToString() {
        // Uses the runtime type, so each subclass reports its own full name.
        return this.GetType().ToString();
    }
    #endregion
}
