/*
 * Holds one loaded trigger definition and runs its statements when one of its listed events
 * arrives or when it is fired directly. InitTrigger must run after TriggerData is set: it
 * subscribes the trigger to each event type in the data and appends a final statement that fires
 * TriggerFinished with the trigger's name, so that announcement is scheduled after the accumulated
 * delay of everything before it. Execution is skipped unless the trigger is active and
 * DoSceneCheck last found it to belong to the loaded scene.
 */
using System;
using log4net;
using UnityEngine;

namespace Zallelia.Mynos.Triggers
{
    public class Trigger
    {
        private IGame game;
        [SerializeField]
        private bool isActive = true;
        private bool belongsToCurrentScene = true;

        private static readonly ILog logger = LogManager.GetLogger(typeof(Trigger));

        public TriggerData TriggerData { get; set; }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        public void InitTrigger(IGame game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }

            this.game = game;

            // Each call registers these listeners again and appends another finishing statement.
            foreach (MynosEventType eventType in this.TriggerData.Events)
            {
                this.game.EventManager.RegisterListener(eventType, this.OnExecuteTrigger);
            }

            // add a statement that announces the trigger execution
            StatementActionBlock statement = new StatementActionBlock();
            statement.ActionBlock = new ActionBlock();
            statement.ActionBlock.AddAction(new MynosEvent(MynosEventType.TriggerFinished, this.TriggerData.Name));

            this.TriggerData.Statements.Add(statement);
        }

        public void ExecuteTrigger(MynosEvent e)
        {
            if (this.isActive && this.belongsToCurrentScene)
            {
                float delay = 0.0f;
                foreach (IStatement statement in this.TriggerData.Statements)
                {
                    // Each statement has its own try, so a failing one is logged and the rest
                    // still run, continuing from the delay reached before it.
                    try
                    {
                        statement.SourceName = this.TriggerData.Name;
                        delay = StatementExecutor.ExecuteStatement(game, e, delay, statement);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error in trigger " + this.TriggerData.Name + ": " + ex.ToString());
                    }
                }
            }
        }

        public override string ToString()
        {
            return this.TriggerData.Name;
        }

        private void OnExecuteTrigger(MynosEvent e)
        {
            this.ExecuteTrigger(e);
        }

        public void DoSceneCheck()
        {
            // An empty scene list means every scene; otherwise the loaded level's name must match
            // an entry exactly, case included.
            belongsToCurrentScene = (TriggerData.Scenes.Count == 0);
            if (!belongsToCurrentScene)
            {
                foreach (string sceneName in TriggerData.Scenes)
                {
                    if (sceneName.Equals(Application.loadedLevelName))
                    {
                        belongsToCurrentScene = true;
                        break;
                    }
                }
            }
        }
    }
}
