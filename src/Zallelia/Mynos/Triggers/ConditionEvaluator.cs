/*
 * Evaluates a condition tree to a boolean for trigger statements. The general Evaluate reads the
 * condition's Type, casts it to the matching concrete condition and calls that overload; And, Or
 * and Not recurse back through the general entry, while Bool, Int and String read their operands
 * as constants or as variables from the game's VariableSystem, and Bool alone may also read a
 * variable of the active dialogue. Missing systems, unparsable constants and unknown types or
 * comparisons raise exceptions rather than returning false, with one case: a dialogue variable
 * read with no dialogue running yields false.
 */
using System;

namespace Zallelia.Mynos.Triggers
{
    public static class ConditionEvaluator
    {
        public static bool Evaluate(IGame game, ICondition condition)
        {
            // The Type value decides the cast, so a condition whose Type doesn't match its class
            // throws InvalidCastException here.
            switch (condition.Type)
            {
                case ConditionType.And:
                    return Evaluate(game, (ConditionAnd)condition);
                case ConditionType.Bool:
                    return Evaluate(game, (ConditionBool)condition);
                case ConditionType.False:
                    return false;
                case ConditionType.Int:
                    return Evaluate(game, (ConditionInt)condition);
                case ConditionType.Not:
                    return Evaluate(game, (ConditionNot)condition);
                case ConditionType.Or:
                    return Evaluate(game, (ConditionOr)condition);
                case ConditionType.String:
                    return Evaluate(game, (ConditionString)condition);
                case ConditionType.True:
                    return true;
                default:
                    throw new InvalidOperationException(string.Format("Unknown condition type: {0}", condition.Type));
            }
        }

        public static bool Evaluate(IGame game, ConditionAnd condition)
        {
            // The && short-circuits: when First is false, Second is never evaluated, so its
            // variables are not read and its errors are not raised.
            return ConditionEvaluator.Evaluate(game, condition.First) && ConditionEvaluator.Evaluate(game, condition.Second);
        }

        public static bool Evaluate(IGame game, ConditionBool condition)
        {
            bool firstValue;

            switch (condition.Value.ValueType)
            {
                // Constant text goes through bool.Parse, which accepts "true" or "false" in any
                // letter case; anything else, such as "1" or "yes", becomes an ArgumentException
                // hinting at the value type.
                case ConditionValueType.Constant:
                    {
                        try
                        {
                            firstValue = bool.Parse(condition.Value.Value);
                        }
                        catch (FormatException e)
                        {
                            throw new ArgumentException(string.Format("{0} is no valid boolean value. Did you forget to change the value type to User Variable?", condition.Value.Value), e);
                        }
                    }
                    break;
                // Reads from the running dialogue's own variable table; with no dialogue system or
                // no current dialogue the condition is simply false.
                case ConditionValueType.DialogueVariable:
                    {
                        var dialogueSystem = game.SystemManager.GetSystem<DialogueSystem>();

                        if (dialogueSystem != null && dialogueSystem.CurrentDialogue != null)
                        {
                            return dialogueSystem.CurrentDialogue.VariableTable.GetBoolValue(condition.Value.Value);
                        }
                        else
                        {
                            return false;
                        }
                    }
                // Every other value type is treated as a variable name in the global
                // VariableSystem.
                default:
                    {
                        var variableSystem = game.SystemManager.GetSystem<VariableSystem>();
                        if (variableSystem != null)
                        {
                            return variableSystem.GetBoolValue(condition.Value.Value);
                        }

                        throw new InvalidOperationException("Couldn't find variable system.");
                    }
            }

            // Reached only from the Constant case; the variable cases return directly.
            return firstValue;
        }

        public static bool Evaluate(IGame game, ConditionInt condition)
        {
            int leftValue;
            int rightValue;

            // Either operand typed as a dialogue variable is rejected before any value is read,
            // matching the message that those variables are boolean only.
            if (condition.FirstValue.ValueType == ConditionValueType.DialogueVariable || condition.SecondValue.ValueType == ConditionValueType.DialogueVariable)
            {
                throw new InvalidOperationException("Internal dialogue variables have to be boolean variables.");
            }

            var variableSystem = game.SystemManager.GetSystem<VariableSystem>();
            if (variableSystem != null)
            {
                try
                {
                    // Constants are parsed and other value types are looked up by name; a
                    // FormatException raised inside the try is rewrapped as an ArgumentException
                    // naming the text, while other exceptions, such as OverflowException for
                    // "3000000000", pass through unchanged.
                    leftValue = (condition.FirstValue.ValueType == ConditionValueType.Constant) ? int.Parse(condition.FirstValue.Value) : variableSystem.GetIntValue(condition.FirstValue.Value);
                }
                catch (FormatException e)
                {
                    throw new ArgumentException(string.Format("{0} is no valid number. Did you forget to change the value type to User Variable?", condition.FirstValue.Value), e);
                }

                try
                {
                    rightValue = (condition.SecondValue.ValueType == ConditionValueType.Constant) ? int.Parse(condition.SecondValue.Value) : variableSystem.GetIntValue(condition.SecondValue.Value);
                }
                catch (FormatException e)
                {
                    throw new ArgumentException(string.Format("{0} is no valid number. Did you forget to change the value type to User Variable?", condition.SecondValue.Value), e);
                }

                // FirstValue is always the left side: FirstValue constant "5" and SecondValue
                // variable coins holding 3 give 5 >= 3, true, for GreaterEqual and false for
                // LessThan.
                switch (condition.Comparison)
                {
                    case ComparisonTypeInt.Equal:
                        return leftValue == rightValue;
                    case ComparisonTypeInt.GreaterEqual:
                        return leftValue >= rightValue;
                    case ComparisonTypeInt.GreaterThan:
                        return leftValue > rightValue;
                    case ComparisonTypeInt.LessEqual:
                        return leftValue <= rightValue;
                    case ComparisonTypeInt.LessThan:
                        return leftValue < rightValue;
                    case ComparisonTypeInt.NotEqual:
                        return leftValue != rightValue;
                    default:
                        throw new InvalidOperationException("Unknown comparison type encoutered.");
                }
            }

            throw new InvalidOperationException("Couldn't find variable system.");
        }

        public static bool Evaluate(IGame game, ConditionNot condition)
        {
            // The inner condition is evaluated exactly once and its result inverted.
            return !ConditionEvaluator.Evaluate(game, condition.Negated);
        }

        public static bool Evaluate(IGame game, ConditionOr condition)
        {
            // The || short-circuits: Second is evaluated only when First is false.
            return ConditionEvaluator.Evaluate(game, condition.First) || ConditionEvaluator.Evaluate(game, condition.Second);
        }

        public static bool Evaluate(IGame game, ConditionString condition)
        {
            if (condition.FirstValue.ValueType == ConditionValueType.DialogueVariable || condition.SecondValue.ValueType == ConditionValueType.DialogueVariable)
            {
                throw new InvalidOperationException("Internal dialogue variables have to be boolean variables.");
            }

            var variableSystem = game.SystemManager.GetSystem<VariableSystem>();
            if (variableSystem != null)
            {
                // Constants are used exactly as written, without trimming or parsing; other value
                // types are looked up in the VariableSystem.
                var firstValue = (condition.FirstValue.ValueType == ConditionValueType.Constant) ? condition.FirstValue.Value : variableSystem.GetStringValue(condition.FirstValue.Value);
                var secondValue = (condition.SecondValue.ValueType == ConditionValueType.Constant) ? condition.SecondValue.Value : variableSystem.GetStringValue(condition.SecondValue.Value);

                switch (condition.Comparison)
                {
                    case ComparisonTypeString.Equal:
                        // string.Equals is ordinal and case-sensitive, so "Door" and "door" differ
                        // and NotEqual gives true for them.
                        return firstValue.Equals(secondValue);
                    case ComparisonTypeString.NotEqual:
                        return !firstValue.Equals(secondValue);
                    default:
                        throw new InvalidOperationException("Unknown comparison type encountered.");
                }
            }

            // Reached only when the VariableSystem is absent; with it present every path above has
            // already returned or thrown.
            throw new InvalidOperationException("Couldn't find variable system.");
        }

    }
}
