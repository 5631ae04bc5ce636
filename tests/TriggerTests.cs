/*
 * Unit tests for trigger conditions and statements, run against Game. TriggerConditionTest builds
 * condition trees from constant true and false leaves, And, Or and Not nodes, and int, bool and
 * string comparisons over named user variables. It then asserts what ConditionEvaluator.Evaluate
 * returns for each truth-table row or value pair. Several tests change a variable between two
 * Evaluate calls on the same condition object, checking that values are read at evaluation time.
 * TriggerStatementTest creates an entity in SetUp and runs statements through StatementExecutor.
 * It flushes the event manager and checks how far the entity moved; TearDown destroys the entity.
 */
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Extensions;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;
using SharpUnit;
using UnityEngine;

namespace Zallelia.Mynos.Tests
{
    public class TriggerConditionTest : MynosTestCase
    {
        #region Fields

        /// <summary>
        /// Looked up in SetUp; the as cast leaves it null if the returned system is not a
        /// VariableSystem.
        /// </summary>
        private VariableSystem variableSystem;

        #endregion

        #region Public Methods

        /// <summary>
        /// Both operands are constant leaves, so only the And node decides the result; the four And
        /// tests together cover its whole truth table.
        /// </summary>
        [UnitTest]
        public void TestConditionAndFalseFalse()
        {
            var cond = new ConditionAnd { First = new ConditionFalse(), Second = new ConditionFalse() };
            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionAndFalseTrue()
        {
            var cond = new ConditionAnd { First = new ConditionFalse(), Second = new ConditionTrue() };
            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionAndTrueFalse()
        {
            var cond = new ConditionAnd { First = new ConditionTrue(), Second = new ConditionFalse() };
            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionAndTrueTrue()
        {
            var cond = new ConditionAnd { First = new ConditionTrue(), Second = new ConditionTrue() };
            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        /// <summary>
        /// The condition names variable b instead of holding a literal, so its result follows
        /// whatever SetBoolValue stored before evaluation.
        /// </summary>
        [UnitTest]
        public void TestConditionBoolTrue()
        {
            var cond = new ConditionBool { Value = new ConditionValue { Value = "b", ValueType = ConditionValueType.UserVariable } };
            variableSystem.SetBoolValue("b", true);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionBoolFalse()
        {
            var cond = new ConditionBool { Value = new ConditionValue { Value = "b", ValueType = ConditionValueType.UserVariable } };
            variableSystem.SetBoolValue("b", false);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionIntEqual()
        {
            // Compares two user variables by name: 0 == 0 gives true, then i becomes 1 and the
            // same condition gives 1 == 0, false.
            var cond = new ConditionInt
                       {
                           Comparison = ComparisonTypeInt.Equal,
                           FirstValue = new ConditionValue { Value = "i", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "j", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetIntValue("i", 0);
            variableSystem.SetIntValue("j", 0);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("i", 1);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionIntNotEqual()
        {
            // Mirror of the Equal case: 0 vs 0 must give false, and 1 vs 0 must give true.
            var cond = new ConditionInt
                       {
                           Comparison = ComparisonTypeInt.NotEqual,
                           FirstValue = new ConditionValue { Value = "i", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "j", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetIntValue("i", 0);
            variableSystem.SetIntValue("j", 0);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("i", 1);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionIntGreater()
        {
            // i is the left operand: 0 > 0 is false, so equal values must not pass, then 1 > 0 is
            // true.
            var cond = new ConditionInt
                       {
                           Comparison = ComparisonTypeInt.GreaterThan,
                           FirstValue = new ConditionValue { Value = "i", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "j", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetIntValue("i", 0);
            variableSystem.SetIntValue("j", 0);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("i", 1);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionIntLess()
        {
            var cond = new ConditionInt
                       {
                           Comparison = ComparisonTypeInt.LessThan,
                           FirstValue = new ConditionValue { Value = "i", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "j", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetIntValue("i", 0);
            variableSystem.SetIntValue("j", 0);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));

            // Raises j rather than i, giving 0 < 1; raising i would give 1 < 0 and stay false.
            variableSystem.SetIntValue("j", 1);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionIntGreaterEqual()
        {
            // Traces three rows. 0 >= 0 is true, which covers the equal edge. Then 1 >= 0 is true.
            // Finally j becomes 2 while i keeps 1 from the step before, so 1 >= 2 is false.
            var cond = new ConditionInt
                       {
                           Comparison = ComparisonTypeInt.GreaterEqual,
                           FirstValue = new ConditionValue { Value = "i", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "j", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetIntValue("i", 0);
            variableSystem.SetIntValue("j", 0);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("i", 1);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("j", 2);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionIntLessEqual()
        {
            // 0 <= 0 is true; j set to 1 gives 0 <= 1, true; i set to 2 gives 2 <= 1, false.
            var cond = new ConditionInt
                       {
                           Comparison = ComparisonTypeInt.LessEqual,
                           FirstValue = new ConditionValue { Value = "i", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "j", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetIntValue("i", 0);
            variableSystem.SetIntValue("j", 0);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("j", 1);

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetIntValue("i", 2);

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionNotTrue()
        {
            // Not takes its single child through Negated; this test and the next cover both
            // inputs.
            var cond = new ConditionNot { Negated = new ConditionTrue() };
            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionNotFalse()
        {
            var cond = new ConditionNot { Negated = new ConditionFalse() };
            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionOrFalseFalse()
        {
            // Or must be false only here, with both children false; the next three tests cover the
            // rows that must give true.
            var cond = new ConditionOr { First = new ConditionFalse(), Second = new ConditionFalse() };
            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionOrFalseTrue()
        {
            var cond = new ConditionOr { First = new ConditionFalse(), Second = new ConditionTrue() };
            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionOrTrueFalse()
        {
            var cond = new ConditionOr { First = new ConditionTrue(), Second = new ConditionFalse() };
            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionOrTrueTrue()
        {
            var cond = new ConditionOr { First = new ConditionTrue(), Second = new ConditionTrue() };
            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionStringEqual()
        {
            // Compares the contents of s and t: "Hello" against "Hello" is true, then s is set to
            // a different string and Equal must turn false.
            var cond = new ConditionString
                       {
                           Comparison = ComparisonTypeString.Equal,
                           FirstValue = new ConditionValue { Value = "s", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "t", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetStringValue("s", "Hello");
            variableSystem.SetStringValue("t", "Hello");

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetStringValue("s", "Worlds");

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionStringNotEqual()
        {
            // Same variable values as the Equal test, with every expected result inverted.
            var cond = new ConditionString
                       {
                           Comparison = ComparisonTypeString.NotEqual,
                           FirstValue = new ConditionValue { Value = "s", ValueType = ConditionValueType.UserVariable },
                           SecondValue = new ConditionValue { Value = "t", ValueType = ConditionValueType.UserVariable }
                       };

            variableSystem.SetStringValue("s", "Hello");
            variableSystem.SetStringValue("t", "Hello");

            Assert.False(ConditionEvaluator.Evaluate(Game, cond));

            variableSystem.SetStringValue("s", "Worlds");

            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        /// <summary>
        /// The constant leaves that every combinator test builds on, each checked on its own.
        /// </summary>
        [UnitTest]
        public void TestConditionTrue()
        {
            var cond = new ConditionTrue();
            Assert.True(ConditionEvaluator.Evaluate(Game, cond));
        }

        [UnitTest]
        public void TestConditionFalse()
        {
            var cond = new ConditionFalse();
            Assert.False(ConditionEvaluator.Evaluate(Game, cond));
        }

        #endregion

        #region Public Constructors

        public TriggerConditionTest()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The base setup runs first, before Game.SystemManager is queried here.
        /// </summary>
        public override void SetUp()
        {
            base.SetUp();
            variableSystem = Game.SystemManager.GetSystem(typeof(VariableSystem)) as VariableSystem;
        }

        #endregion
    }

    public class TriggerStatementTest : MynosTestCase
    {
        #region Fields

        /// <summary>
        /// Created in SetUp and destroyed in TearDown; tests read its x position to count how many
        /// translate actions ran.
        /// </summary>
        private GameObject entityObject;
        /// <summary>
        /// Built in SetUp with one Translate by (1,0,0), so each run of it should add one unit of
        /// x.
        /// </summary>
        private StatementActionBlock statementTranslate;
        private VariableSystem variableSystem;

        #endregion

        #region Public Methods

        [UnitTest]
        public void TestStatementActionBlock()
        {
            // The action is a MynosEvent, and the position is read only after
            // Game.EventManager.ProcessEvents has run.
            StatementExecutor.ExecuteStatement(Game, null, statementTranslate);
            Game.EventManager.ProcessEvents();
            // Converts the Unity position to Vector3F so it can be compared with the expected
            // vector.
            Assert.Equal(new Vector3F(1, 0, 0), VectorConversions.ToMynosVector(entityObject.transform.position));
        }

        [UnitTest]
        public void TestStatementFor()
        {
            // i takes 1, 3, 5 and 7, so the body runs four times and x ends at 4; i is left at 9,
            // the first value past End 8.
            var statement = new StatementFor { Start = 1, End = 8, Increment = 2, VariableName = "i" };
            statement.Statements.Add(statementTranslate);
            StatementExecutor.ExecuteStatement(Game, null, statement);
            Game.EventManager.ProcessEvents();

            Assert.Equal(new Vector3F(4, 0, 0), VectorConversions.ToMynosVector(entityObject.transform.position));
            Assert.Equal(9, variableSystem.GetIntValue("i"));
        }

        [UnitTest]
        public void TestStatementIf()
        {
            var statement = new StatementIf();
            statement.Condition = new ConditionTrue();

            statement.StatementsThen.Add(statementTranslate);
            StatementExecutor.ExecuteStatement(Game, null, statement);
            Game.EventManager.ProcessEvents();

            Assert.Equal(new Vector3F(1, 0, 0), VectorConversions.ToMynosVector(entityObject.transform.position));

            // Reruns the same statement object with a false condition; x must stay at 1, so
            // StatementsThen is expected not to run.
            statement.Condition = new ConditionFalse();

            StatementExecutor.ExecuteStatement(Game, null, statement);
            Game.EventManager.ProcessEvents();

            Assert.Equal(new Vector3F(1, 0, 0), VectorConversions.ToMynosVector(entityObject.transform.position));
        }

        [UnitTest]
        public void TestStatementWhile()
        {
            // The loop condition is a < b over two user variables.
            Condition cond = new ConditionInt
                             {
                                 Comparison = ComparisonTypeInt.LessThan,
                                 FirstValue = new ConditionValue { Value = "a", ValueType = ConditionValueType.UserVariable },
                                 SecondValue = new ConditionValue { Value = "b", ValueType = ConditionValueType.UserVariable }
                             };

            // A local action block is needed because each pass must also increment a;
            // statementTranslate only moves the entity.
            var translate = new IntVector3FData { Vector3F = new Vector3F(1, 0, 0) };
            var actionBlock = new ActionBlock();
            actionBlock.AddAction(new MynosEvent(MynosActionType.Translate, translate));
            actionBlock.AddAction(new MynosEvent(MynosActionType.IncrementInt, "a"));
            var stmt = new StatementActionBlock { ActionBlock = actionBlock };

            var whStmt = new StatementWhile();
            whStmt.Condition = cond;
            whStmt.Statements.Add(stmt);

            // With a = 0 and b = 10, each pass moves one unit and increments a, so the test
            // expects ten passes and x = 10.
            variableSystem.SetIntValue("a", 0);
            variableSystem.SetIntValue("b", 10);
            StatementExecutor.ExecuteStatement(Game, null, whStmt);
            Game.EventManager.ProcessEvents();

            Assert.Equal(new Vector3F(10, 0, 0), VectorConversions.ToMynosVector(entityObject.transform.position));
        }

        public override void SetUp()
        {
            base.SetUp();
            variableSystem = Game.SystemManager.GetSystem(typeof(VariableSystem)) as VariableSystem;

            entityObject = new GameObject("Entity");
            entityObject.AddComponent<EntityComponent>();

            // Runs after EntityComponent is added, so the scan can include the new entity.
            Game.EntitySystem.FindComponents();

            // One unit along x, so a test's final x counts the runs of this action.
            var translate1 = new IntVector3FData { Vector3F = new Vector3F(1, 0, 0) };

            var actionBlock = new ActionBlock();

            actionBlock.AddAction(new MynosEvent(MynosActionType.Translate, translate1));

            statementTranslate = new StatementActionBlock { ActionBlock = actionBlock };
        }

        public override void TearDown()
        {
            base.TearDown();

            // DestroyImmediate removes the entity now rather than at frame end, so the next test's
            // SetUp does not meet the old entity.
            UnityEngine.Object.DestroyImmediate(entityObject);
        }

        #endregion

        #region Public Constructors

        public TriggerStatementTest()
        {
        }

        #endregion
    }
}
