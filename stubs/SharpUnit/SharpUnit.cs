// A replacement for the SharpUnit test framework: TestCase, [UnitTest], Assert, and a suite that runs them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SharpUnit
{
	[AttributeUsage(AttributeTargets.Method)]
	public class UnitTestAttribute : Attribute
	{
	}

	public class AssertionException : Exception
	{
		public AssertionException(string message) : base(message)
		{
		}
	}

	public static class Assert
	{
		public static void True(bool condition, string message = "expected true")
		{
			if (!condition) throw new AssertionException(message);
		}

		public static void False(bool condition, string message = "expected false")
		{
			if (condition) throw new AssertionException(message);
		}

		public static void Null(object value)
		{
			True(value == null || value.Equals(null), "expected null, got " + value);
		}

		public static void NotNull(object value)
		{
			False(value == null || value.Equals(null), "expected not null");
		}

		public static void Equal(object expected, object actual)
		{
			True(object.Equals(expected, actual), string.Format("expected <{0}>, got <{1}>", expected, actual));
		}

		public static void Fail(string message)
		{
			throw new AssertionException(message);
		}
	}

	public class TestCase
	{
		public virtual void SetUp()
		{
		}

		public virtual void TearDown()
		{
		}
	}

	/// <summary>Runs each [UnitTest] method of the test cases between SetUp and TearDown and counts the results.</summary>
	public class TestSuite
	{
		public int Passed { get; private set; }

		public int Failed { get; private set; }

		public List<string> Failures { get; } = new List<string>();

		public void Run(TestCase test)
		{
			foreach (MethodInfo method in test.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (method.GetCustomAttribute<UnitTestAttribute>() == null) continue;
				string name = test.GetType().Name + "." + method.Name;
				try
				{
					test.SetUp();
					try
					{
						method.Invoke(test, null);
					}
					finally
					{
						test.TearDown();
					}
					Passed++;
				}
				catch (Exception e)
				{
					Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					Failed++;
					Failures.Add(name + ": " + cause.GetType().Name + ": " + cause.Message + (cause.InnerException != null ? " <- " + cause.InnerException.Message : "")
						+ (cause is AssertionException ? string.Empty : Environment.NewLine + cause.StackTrace));
				}
			}
		}
	}
}
