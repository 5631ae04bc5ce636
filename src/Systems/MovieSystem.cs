/*
 * Plays movies in two ways: one full-screen movie held in movieTexture and drawn over the screen
 * in OnGUI, and movies shown on entity renderers and tracked by entity id in playingEntities.
 * Start, pause and stop arrive as events, and the end of playback is found by polling isPlaying in
 * UpdateSystem and OnGUI. Each start and stop first queues SetInt and SetString actions for the
 * reserved triggering-movie entity and name variables, then a MovieStarted or MovieStopped event;
 * the full-screen movie uses -1 as its entity. InitSystem also publishes the user's HD video
 * setting as a bool state variable.
 */
using UnityEngine;
using System.Collections.Generic;
using Zallelia.Mynos.Triggers;
using Zallelia.Mynos.EventData;
using System;

public class MovieSystem : MynosSystem
{
    /// <summary>
    /// Name of the state variable in which InitSystem stores the HD video setting.
    /// </summary>
    public const string MovieHDStateVarName = "VideoHD";

    private MovieTexture movieTexture;
    /// <summary>
    /// Set by OnPauseMovie. A paused full-screen movie is not treated as finished and is still
    /// drawn.
    /// </summary>
    private bool paused;

    Dictionary<int, MovieData> playingEntities = new Dictionary<int, MovieData>();
    /// <summary>
    /// Reused on each update to collect finished entity ids, because entries cannot be removed from
    /// playingEntities while its values are enumerated. It is cleared after use.
    /// </summary>
    List<int> removables = new List<int>();

    public MovieSystem()
    {
    }

    public override void InitSystem(Zallelia.Mynos.IGame game)
    {
        base.InitSystem(game);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.PlayMovie, OnPlayMovie);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.StopMovie, OnStopMovie);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.PauseMovie, OnPauseMovie);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.PlayMovieAtEntity, OnPlayMovieAtEntity);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.StopMovieAtEntity, OnStopMovieAtEntity);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.PauseMovieAtEntity, OnPauseMovieAtEntity);
        game.EventManager.RegisterListener(Zallelia.Mynos.MynosActionType.ChangeScene, OnSceneChange);

        // The setting is published only when a settings system is present. User settings saved
        // under "User" win; otherwise the defaults are used.
        ISettingsSystem settingSystem = Game.SystemManager.GetSystemDerivedFrom<ISettingsSystem>();
        if (settingSystem != null)
        {
            MynosGameSettings mynosGameSettings = settingSystem.GetUserSettings<MynosGameSettings>("User");
            if (mynosGameSettings == null) mynosGameSettings = settingSystem.GetDefaultSettings();

            Game.EventManager.QueueEvent(
                Zallelia.Mynos.MynosActionType.SetBool,
                new SetBoolActionData(MovieHDStateVarName, mynosGameSettings.GetVideoHD()),
                "MovieSystem.InitSystem");
        }


    }

    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
        // A full-screen movie that stopped playing without being paused is ended through the
        // StopMovie action, which also raises MovieStopped.
        if (movieTexture != null && !movieTexture.isPlaying && !paused)
        {
            Game.EventManager.FireImmediately(new Zallelia.Mynos.MynosEvent(Zallelia.Mynos.MynosActionType.StopMovie));
        }

        foreach (MovieData currentMovie in playingEntities.Values)
        {
            // An entity movie that is not playing and not marked paused is taken as finished. Its
            // variables and then MovieStopped are queued in that order.
            if (!currentMovie.Movie.isPlaying && !currentMovie.Paused)
            {
                removables.Add(currentMovie.PlayingEntityID);
                Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetInt,
                    new SetIntActionData(
                        ReservedVariable.TriggeringMovieEntity + "",
                        currentMovie.PlayingEntityID));

                Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetString,
                    new SetStringActionData(ReservedVariable.TriggeringMovieName + "", currentMovie.Name));
                Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MovieStopped);
            }
        }

        foreach (int id in removables)
        {
            playingEntities.Remove(id);
        }

        removables.Clear();
    }

    /// <summary>
    /// Plays a video at the given path.
    /// </summary>
    private void OnPlayMovie(Zallelia.Mynos.MynosEvent e)
    {
        // The event data is the Resources path of the movie.
        string movieName = e.EventData as string;
        MovieTexture newMovieTexture = Resources.Load(movieName) as MovieTexture;
        // A different movie that is already set is stopped first, raising its MovieStopped before
        // the new one starts.
        if (movieTexture != null && movieTexture != newMovieTexture)
        {
            StopMovie();
        }
        movieTexture = newMovieTexture;
        if (movieTexture != null)
        {
            // Asking for the movie that is already playing changes nothing and raises no second
            // MovieStarted.
            if (!movieTexture.isPlaying)
            {
                movieTexture.Play();
                paused = false;
                
                Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetInt, 
                    new SetIntActionData(
                        ReservedVariable.TriggeringMovieEntity + "", -1));

                Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetString,
                    new SetStringActionData(ReservedVariable.TriggeringMovieName + "", movieName));
                Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MovieStarted);
            }
        }
        else
        {
            // When the load fails, movieTexture ends up null, so nothing is drawn.
            Debug.LogWarning(String.Format("Movie {0} could not be found.", movieName));
        }
    }

    private void OnPlayMovieAtEntity(Zallelia.Mynos.MynosEvent e)
    {
        // The event reuses SetIntActionData: VariableName holds the movie's Resources path and
        // VariableValue holds the entity id.
        SetIntActionData data = (SetIntActionData)e.EventData;

        GameObject entity = Game.EntitySystem.GetEntity(data.VariableValue);
        MovieTexture clip = Resources.Load(data.VariableName) as MovieTexture;

        if (entity == null)
        {
            Debug.LogError("Entity not found to play movie at: " + data.VariableValue);
            return;
        }
        if (clip == null)
        {
            Debug.LogError("Movie file not found: " + data.VariableName);
            return;
        }

        // The clip replaces the main texture of the entity's material and starts playing there.
        entity.renderer.material.mainTexture = clip;
        (entity.renderer.material.mainTexture as MovieTexture).Play();

        MovieData movieData = null;
        int entityID = data.VariableValue;
        // Playing again on the same entity reuses its entry and updates the name, movie and paused
        // flag.
        if (playingEntities.ContainsKey(entityID))
        {
            movieData = playingEntities[entityID];
        }
        else
        {
            movieData = new MovieData();
            movieData.PlayingEntityID = entityID;
            playingEntities.Add(movieData.PlayingEntityID, movieData);
        }
        movieData.Name = data.VariableName;
        movieData.Movie = entity.renderer.material.mainTexture as MovieTexture;
        movieData.Paused = false;

        Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetInt,
            new SetIntActionData(ReservedVariable.TriggeringMovieEntity + "", movieData.PlayingEntityID));

        Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetString,
            new SetStringActionData(ReservedVariable.TriggeringMovieName + "", movieData.Name));
        Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MovieStarted);
        
    }

    private void OnStopMovie(Zallelia.Mynos.MynosEvent e)
    {
        StopMovie();
    }

    private void OnStopMovieAtEntity(Zallelia.Mynos.MynosEvent e)
    {
        int entityID = (int) e.EventData;

        StopMovieAtEntity(entityID);
    }

    private void OnPauseMovie(Zallelia.Mynos.MynosEvent e)
    {
        if (movieTexture != null)
        {
            // Each event flips the state: a playing movie is paused and a paused one resumes.
            if (paused)
            {
                movieTexture.Play();
            }
            else
            {
                movieTexture.Pause();
            }
            paused = !paused;
        }
    }

    private void OnPauseMovieAtEntity(Zallelia.Mynos.MynosEvent e)
    {
        // Unlike OnPauseMovie, this sets the state from the bool instead of toggling it: true
        // pauses and false plays.
        IntBoolData data = (IntBoolData)e.EventData;

        GameObject entity = Game.EntitySystem.GetEntity(data.Int);
        if (entity == null)
        {
            Debug.LogError("Entity not found to pause/resume movie at: " + data.Int);
            return;
        }

        MovieTexture movie = entity.renderer.material.mainTexture as MovieTexture;
        if (movie == null)
        {
            Debug.LogError("Entity has no MovieTexture attached: " + data.Int);
            return;
        }

        if (playingEntities.ContainsKey(data.Int))
        {
            // The flag keeps UpdateSystem from treating the paused movie as finished. Movies that
            // are not tracked are still paused or played.
            playingEntities[data.Int].Paused = data.Bool;
        }
        if (data.Bool)
        {
            movie.Pause();
        }
        else
        {
            movie.Play();
        }
    }

    private void OnSceneChange(Zallelia.Mynos.MynosEvent e)
    {
        // Tracked movies are forgotten without being stopped and without raising MovieStopped.
        playingEntities.Clear();
        movieTexture = null;
    }

    private void OnSkipMovie(Zallelia.Mynos.MynosEvent e)
    {
        StopMovie();
    }

    private void OnSkipMovieAtEntity(Zallelia.Mynos.MynosEvent e)
    {
        // Here the entity id comes from SetIntActionData.VariableValue, whereas
        // OnStopMovieAtEntity expects a plain int.
        int entityID = (e.EventData as SetIntActionData).VariableValue;
        StopMovieAtEntity(entityID);
    }

    private void OnGUI()
    {
        if (movieTexture != null)
        {
            if (movieTexture.isPlaying || paused)
            {
                // The rect reaches one pixel past each screen edge.
                GUI.DrawTexture(
                    new Rect(-1, -1, Screen.width + 2, Screen.height + 2),
                    movieTexture,
                    ScaleMode.StretchToFill);
            } 
            else if (!paused)
            {
                // A full-screen movie that stopped on its own is ended here as well as in
                // UpdateSystem.
                Game.EventManager.FireImmediately(new Zallelia.Mynos.MynosEvent(Zallelia.Mynos.MynosActionType.StopMovie));
            }
        }
    }

    private void StopMovie()
    {
        if (movieTexture != null)
        {
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetInt, new SetIntActionData(ReservedVariable.TriggeringMovieEntity + "", -1));

            // The name sent is the texture's own name, which may differ from the Resources path
            // sent at start.
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetString, new SetStringActionData(ReservedVariable.TriggeringMovieName + "", movieTexture.name));
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MovieStopped);

            movieTexture.Stop();
            movieTexture = null;
        }
    }

    private void StopMovieAtEntity(int id)
    {
        GameObject entity = Game.EntitySystem.GetEntity(id);
        if (entity == null)
        {
            Debug.LogError("Entity not found to stop movie at: " + id);
            return;
        }

        MovieTexture movie = entity.renderer.material.mainTexture as MovieTexture;
        if (movie == null)
        {
            Debug.LogError("Entity has no MovieTexture attached: " + id);
            return;
        }

        if (playingEntities.ContainsKey(id))
        {
            // MovieStopped is raised only for tracked movies; the texture is stopped either way.
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetInt, new SetIntActionData(ReservedVariable.TriggeringMovieEntity + "", playingEntities[id].PlayingEntityID));
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosActionType.SetString, new SetStringActionData(ReservedVariable.TriggeringMovieName + "", playingEntities[id].Name));
            Game.EventManager.QueueEvent(Zallelia.Mynos.MynosEventType.MovieStopped);
        }

        playingEntities.Remove(id);

        movie.Stop();
    }
    

    /// <summary>
    /// Per-entity playback record. Paused tells UpdateSystem that a halted movie is not finished.
    /// </summary>
    class MovieData
    {
        public string Name { get; set; }
        public int PlayingEntityID { get; set; }
        public MovieTexture Movie { get; set; }
        public bool Paused { get; set; }
    }
}
