/*
 * Base fixture that gives each test a new GameObject carrying a MynosGame component, calls
 * EngineHost.RunFrame once, and destroys the object after the test.
 */
using UnityEngine;
using SharpUnit;

namespace Zallelia.Mynos.Tests
{
	public class MynosTestCase : TestCase
	{
		public MynosTestCase()
		{
		}
		
		protected GameObject GameObject
		{
			get;
			private set;
		}
		
		protected MynosGame Game
		{ 
			get;
			private set;
		}
		
		public override void SetUp()
		{
			base.SetUp();
			
			GameObject = new GameObject("Game");
			Game = GameObject.AddComponent<MynosGame>();
			EngineHost.RunFrame();
		}
		
		public override void TearDown()
		{
			base.TearDown();
			// DestroyImmediate removes the game before the next SetUp creates another.
			UnityEngine.Object.DestroyImmediate(GameObject);
		}
	}
}
