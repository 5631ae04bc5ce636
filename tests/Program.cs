using System;
using System.Linq;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Runs every TestCase of this assembly and ends with the line "N passed, N failed".</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var suite = new TestSuite();
			var testCases = typeof(Program).Assembly.GetTypes()
				.Where(t => typeof(TestCase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				.Where(t => args.Length == 0 || args.Any(a => t.Name.Contains(a)))
				.OrderBy(t => t.FullName);
			foreach (Type type in testCases)
			{
				suite.Run((TestCase)Activator.CreateInstance(type));
			}

			foreach (string failure in suite.Failures)
			{
				Console.WriteLine("FAILED " + failure);
			}
			Console.WriteLine("{0} passed, {1} failed", suite.Passed, suite.Failed);
			return suite.Failed == 0 ? 0 : 1;
		}
	}
}
