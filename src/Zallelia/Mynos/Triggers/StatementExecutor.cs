/*
 * Runs trigger statement trees and schedules their actions on a running timeline. Every overload
 * receives a delay in seconds and returns it advanced: action blocks fire each action through the
 * event manager at the current delay and then add that action's own duration, while If, For and
 * While run their child statements in order, passing the delay from one to the next, so later
 * actions queue behind earlier ones. Conditions and loops are worked through at once during the
 * call; only the actions are delayed. An optional static filter, shared by all callers, can
 * replace each action block before it is scheduled.
 */
using System;
using Zallelia.Mynos.EventData;
using UnityEngine;

namespace Zallelia.Mynos.Triggers
{
    public static class StatementExecutor
    {
        /// <summary>
        /// Cap on passes for both For and While; the exception comes after the pass that pushes the
        /// count past it, so a body runs 100001 times before the loop aborts.
        /// </summary>
        private const int maxIterationCount = 100000;
        /// <summary>
        /// Static, so a filter set by any caller applies to every trigger's action blocks until it
        /// is reset to null.
        /// </summary>
        private static ITriggerFilter currentFilter = null;
        /// <summary>
        /// Set the filter transforming every action block. Use null to turn off filtering.
        /// </summary>
        /// <param name="newFilter">New filter to set.</param>
        public static void SetFilter(ITriggerFilter newFilter)
        {
            currentFilter = newFilter;
        }

        /// <summary>
        /// Executes specified statement.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="e">The event.</param>
        /// <param name="statement">The statement.</param>
        /// <returns>The execution delay.</returns>
        public static float ExecuteStatement(IGame game, MynosEvent e, IStatement statement)
        {
            // Starts a fresh timeline at zero seconds.
            return StatementExecutor.ExecuteStatement(game, e, 0.0f, statement);
        }

        /// <summary>
        /// Executes the specified statement.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="e">The event.</param>
        /// <param name="statement">The statement.</param>
        /// <param name="delay">Initial delay to use.</param>
        /// <returns>The execution delay.</returns>
        public static float ExecuteStatement(IGame game, MynosEvent e, float delay, IStatement statement)
        {
            // Dispatch on Type with a cast; NoOp passes the delay through unchanged.
            switch (statement.Type)
            {
                case StatementType.ActionBlock:
                    return StatementExecutor.ExecuteStatement(game, e, delay, (StatementActionBlock)statement);
                case StatementType.For:
                    return StatementExecutor.ExecuteStatement(game, e, delay, (StatementFor)statement);
                case StatementType.If:
                    return StatementExecutor.ExecuteStatement(game, e, delay, (StatementIf)statement);
                case StatementType.NoOp:
                    return delay;
                case StatementType.While:
                    return StatementExecutor.ExecuteStatement(game, e, delay, (StatementWhile)statement);
                default:
                    throw new InvalidOperationException(string.Format("Unknown statement type: {0}", statement.Type));
            }
        }

        public static float ExecuteStatement(IGame game, MynosEvent e, float delay, StatementActionBlock statement)
        {
            return StatementExecutor.ApplyActions(game, delay, statement.ActionBlock, statement.SourceName);
        }

        public static float ExecuteStatement(IGame game, MynosEvent e, float delay, StatementFor statement)
        {
            int iterationCount = 0;

            var variableSystem = game.SystemManager.GetSystem<VariableSystem>();
            if (variableSystem != null)
            {
                // The loop counter lives in the VariableSystem under VariableName, so conditions
                // and actions can read it, and it stays set after the loop.
                variableSystem.SetIntValue(statement.VariableName, statement.Start);
                // End is inclusive and the counter is reread each pass, so the body can change it:
                // Start 1, End 3, Increment 1 runs with 1, 2 and 3 and leaves 4; an Increment of 0
                // or below with Start <= End keeps looping until the iteration cap throws.
                while (variableSystem.GetIntValue(statement.VariableName) <= statement.End)
                {
                    foreach (var internalStatement in statement.Statements)
                    {
                        // Children take the parent's source name so the actions they fire report
                        // the same origin.
                        internalStatement.SourceName = statement.SourceName;
                        delay = StatementExecutor.ExecuteStatement(game, e, delay, internalStatement);
                    }
                    iterationCount++;
                    if (iterationCount > maxIterationCount)
                    {
                        throw new InvalidOperationException(string.Format("Runaway loop detected: Over {0} iterations!", maxIterationCount));
                    }
                    variableSystem.SetIntValue(statement.VariableName, variableSystem.GetIntValue(statement.VariableName) + statement.Increment);
                }

                return delay;
            }

            throw new InvalidOperationException("Couldn't find variable system.");
        }

        public static float ExecuteStatement(IGame game, MynosEvent e, float delay, StatementIf statement)
        {
            // The condition is evaluated once; an empty chosen list leaves the delay unchanged.
            var statements = ConditionEvaluator.Evaluate(game, statement.Condition) ? statement.StatementsThen : statement.StatementsElse;
            foreach (var internalStatement in statements)
            {
                internalStatement.SourceName = statement.SourceName;
                delay = StatementExecutor.ExecuteStatement(game, e, delay, internalStatement);
            }

            return delay;
        }

        public static float ExecuteStatement(IGame game, MynosEvent e, float delay, StatementWhile statement)
        {
            int iterationCount = 0;

            // The condition is rechecked before every pass, including the first, so a condition
            // that starts false runs nothing.
            while (ConditionEvaluator.Evaluate(game, statement.Condition))
            {
                foreach (var internalStatement in statement.Statements)
                {
                    internalStatement.SourceName = statement.SourceName;
                    delay = StatementExecutor.ExecuteStatement(game, e, delay, internalStatement);
                }
                iterationCount++;
                if (iterationCount > maxIterationCount)
                {
                    throw new InvalidOperationException(string.Format("Runaway loop detected: Over {0} iterations!", maxIterationCount));
                }
            }

            return delay;
        }

        public static float ApplyActions(IGame game, float delay, ActionBlock actionBlock, string sourceName)
        {
            if (currentFilter != null)
            {
                // The filter may return a different block; the rest of this method works on what
                // it returns.
                actionBlock = currentFilter.Filter(actionBlock);
            }
            foreach (var action in actionBlock.Actions)
            {
                // Each branch sets the action's duration from its data; other action types keep
                // whatever Delay they already carry.
                if (action.IsActionOfType(MynosActionType.Wait))
                {
                    // EventData must be a boxed float holding seconds; any other boxed type fails
                    // the cast.
                    action.Delay = (float)action.EventData;
                }
                else if (action.IsActionOfType(MynosActionType.SpeakText))
                {
                    action.Delay = StatementExecutor.DelayOfSpeakText(action, game);
                }
                else if (action.IsActionOfType(MynosActionType.PlayAnimation) || action.IsActionOfType(MynosActionType.CrossFadeAnimation))
                {
                    action.Delay = StatementExecutor.DelayOfAnimation(action, game);
                }
                else if (action.IsActionOfType(MynosActionType.FadeOut) || action.IsActionOfType(MynosActionType.FadeIn))
                {
                    action.Delay = StatementExecutor.DelayOfFadeAction(action, game);
                }
                action.EventSource = sourceName;
                if (action.IsActionOfType(MynosActionType.CrossFadeAnimation))
                {
                    // A cross-fade is fired FadeLength seconds early so it overlaps the end of
                    // what came before: at delay 4.0 with FadeLength 0.5 it fires at 3.5.
                    game.EventManager.FireDelayed(delay - ((AnimationData)action.EventData).FadeLength, action);
                }
                else
                {
                    game.EventManager.FireDelayed(delay, action);
                }
                // This sets the next action's start, e.g. a Wait of 2.0 moves it from 0 to 2.0,
                // and a waiting speech with Duration 3.0 and Delay 0.5 then moves it to 5.5 plus
                // the frame padding.
                delay += action.Delay;
                // The duration lives on the action only for this step; clearing it means a later
                // run of the same block starts from 0, which is also what the non-waiting helpers
                // then return.
                action.Delay = 0.0f;
            }

            return delay;
        }

        private static float DelayOfSpeakText(MynosEvent action, IGame game)
        {
            var actionData = (SpeechActionData)action.EventData;

            // The voice clip path is the game's voice language folder followed by the sound name.
            string fullSoundName = ((MynosGame)game).VoiceLanguage + "/" + actionData.SoundName;

            // A non-positive Duration is estimated and written back to the data, so later runs of
            // the same action reuse it.
            if (actionData.Duration <= 0.0f)
            {
                var soundSystem = game.SystemManager.GetSystem<SoundSystem>();

                // The estimate is 0.075 s per character with a 2-second floor: 40 characters give
                // 3.0 s, 10 characters give 0.75, raised to 2.0; a loaded clip's length replaces
                // the estimate.
                actionData.Duration = actionData.TextMsg.Length * 0.075f;
                if (actionData.Duration <= 2.0f)
                {
                    actionData.Duration = 2.0f;
                }

                if (soundSystem != null)
                {
                    AudioClip sound = soundSystem.LoadSound(fullSoundName);
                    if (sound != null)
                    {
                        actionData.Duration = sound.length;
                    }
                }
            }

            if (actionData.WaitBeforeNextAction)
            {
                // A waiting speech holds the timeline for its duration, its own Delay and one and
                // a half smoothed frame times.
                return actionData.Duration + actionData.Delay + Time.smoothDeltaTime * 1.5f;
            }

            // Without waiting, the speech adds only the action's own Delay.
            return action.Delay;
        }

        private static float DelayOfAnimation(MynosEvent action, IGame game)
        {
            var actionData = (AnimationData)action.EventData;

            if (actionData.Duration <= 0.0f)
            {
                AnimationClip clip = null;
                try
                {
                    // Any failure finding the entity, its Animation component or the clip is
                    // caught and logged, leaving Duration as it was.
                    GameObject gameObj = game.SystemManager.GetSystem<EntitySystem>().GetEntity(actionData.EntityId).gameObject;
                    clip = (gameObj.GetComponentInChildren<Animation>()).GetClip(actionData.AnimationName);
                    // Clip length is scaled by playback speed: a 2-second clip at Speed 2 lasts 1
                    // second; Speed 0 doesn't throw, since float division gives infinity.
                    actionData.Duration = (clip.length / actionData.Speed);
                }
                catch (Exception)
                {
                    Debug.Log("Error in playing animation with correct duration to wait, Animation " + actionData.AnimationName + " may not be found in " + actionData.EntityId + ".");
                }
            }

            // Only WaitToFinish makes the animation's duration hold back the next action.
            if (actionData.WaitToFinish)
            {
                return actionData.Duration;
            }

            return action.Delay;
        }

        private static float DelayOfFadeAction(MynosEvent action, IGame game)
        {
            var actionData = (FloatBoolData)action.EventData;

            // Bool decides whether the fade adds time to the timeline; a positive Float is the
            // number of seconds added, otherwise the FadeSystem component's DefaultTime is used.
            if (actionData.Bool)
            {
                if (actionData.Float > 0.0f)
                {
                    return actionData.Float;
                }
                else
                {
                    MynosGame myGame = (MynosGame)game;
                    return myGame.GetComponent<FadeSystem>().DefaultTime;
                }
            }
            else
            {
                return action.Delay;
            }

        }
    }
}
