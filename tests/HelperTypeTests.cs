using System.Collections.Generic;
using System.IO;
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	/// <summary>The helper types' jobs, each through the code that uses it: ids, the hovered GUI texture, followers' rays.</summary>
	public class HelperTypeTests : GameRunTestCase
	{
		[UnitTest]
		public void TestNextComponentIdAboveEveryIdInUse()
		{
			// the list's ids lie above every id of the started game (ObjectiveSystem's master objective has 555555556)
			var list = new List<MynosIdManager.EntityData>
			{
				new MynosIdManager.EntityData { Id = 7, Name = "Guard" },
				new MynosIdManager.EntityData { Id = 600000000, Name = "Lighthouse" }
			};
			// Written before StartGame, so the game reads the list when it starts.
			XmlPersistence.WriteXmlToFile(Path.Combine(Application.dataPath, "Configs/Entities.xml"), list, false);
			StartGame(1);

			// the editor's creator: the light, and the set it makes on the way, get ids above the list's
			int light = AlcatrazCreator.CreateLight("Default").GetComponent<EntityComponent>().Id;
			int set = GameObject.Find("Main set").GetComponent<EntityComponent>().Id;
			Assert.True(light > 600000000 && set > 600000000, light + " " + set);
			// The light and the set it makes come from the same creator call, yet they must not
			// share an id.
			Assert.True(light != set);

			// then above an entity in the scene
			new GameObject("Tower").AddComponent<EntityComponent>().Id = 700000000;
			int next = AlcatrazCreator.CreateLight("Default").GetComponent<EntityComponent>().Id;
			Assert.True(next > 700000000, next.ToString());

			// Id 600000000 is in the list but no entity in the scene has it. The lookup returns
			// null and logs the id with the list's name.
			Assert.Null(Game.EntitySystem.GetEntity(600000000));
			AssertLogged("Entity id not found: 600000000 Lighthouse");
		}

		[UnitTest]
		public void TestHoveredTextureIsTheTopmost()
		{
			StartGame(1);
			// 16:9 textures 20% of the screen high (216 x 384 pixels) at 10% and 20%: they overlap
			GameObject low = AlcatrazGuiCreator.CreateButton(10, 10, 1, false, false, false, 16, 9, 20, 1, 1, 0, 0, "Low", null, null, null);
			GameObject high = AlcatrazGuiCreator.CreateButton(20, 20, 2, false, false, false, 16, 9, 20, 1, 1, 0, 0, "High", null, null, null);
			low.GetComponent<GuiButton>().depthSensitive = true;
			high.GetComponent<GuiButton>().depthSensitive = true;

			// On a 1920 x 1080 screen, the low texture spans x 192..576 and y 108..324, and the
			// high one x 384..768 and y 216..432. (450, 250) lies in both, (200, 120) only in the
			// low one, and (1500, 900) in neither. The button made with 2 as third argument wins.
			Assert.True(HoveredAt(450, 250) == high.GetComponentInChildren<GuiTextureHelper>(), "the higher of two overlapping");
			Assert.True(high.GetComponent<GuiButton>().IsHovered());
			Assert.False(low.GetComponent<GuiButton>().IsHovered());

			Assert.True(HoveredAt(200, 120) == low.GetComponentInChildren<GuiTextureHelper>(), "the only one under the mouse");
			Assert.True(low.GetComponent<GuiButton>().IsHovered());
			Assert.False(high.GetComponent<GuiButton>().IsHovered());

			Assert.True(HoveredAt(1500, 900) == null, "none under the mouse");
			Assert.False(low.GetComponent<GuiButton>().IsHovered());
			Assert.Equal(0, EngineHost.Exceptions.Count);
		}

		private GuiTextureHelper HoveredAt(float x, float y)
		{
			Input.SetMousePosition(new Vector3(x, y, 0));
			// One frame, so the manager picks the hovered texture for the new mouse position.
			RunFrames(1);
			return GuiTextureManager.GetInstance().CurrentlyHoveredTexture();
		}

		[UnitTest]
		public void TestObstaclesOnAPathAndAFreePositionBeside()
		{
			var persecutee = new GameObject("Persecutee").AddComponent<NavMeshAgent>();
			var follower = new GameObject("Follower");
			follower.transform.position = new Vector3(0.2f, 0, 5);
			follower.layer = LayerMask.NameToLayer("Follower");
			follower.AddComponent<BoxCollider>();
			var followerAgent = follower.AddComponent<NavMeshAgent>();

			// FollowerSystem.KeepDistance: does the follower stand on the persecutee's path?
			persecutee.destination = new Vector3(0, 0, 10);
			Dictionary<int, List<GameObject>> obstacles;
			// The path runs straight from the origin to (0, 0, 10). The follower at x 0.2 and z 5
			// is within 0.5 of it, so it lands in the single entry, key 0.
			Assert.True(MynosMovement.DetectObstaclesWithRays(persecutee, persecutee.path.corners, "Follower", 0.5f, out obstacles, false, 0f));
			Assert.Equal(1, obstacles.Count);
			Assert.True(obstacles[0].Contains(follower));

			persecutee.destination = new Vector3(5, 0, 0);
			// This path runs along x, away from the follower at z 5, so nothing is found and the
			// dictionary is empty.
			Assert.False(MynosMovement.DetectObstaclesWithRays(persecutee, persecutee.path.corners, "Follower", 0.5f, out obstacles, false, 0f));
			Assert.Equal(0, obstacles.Count);

			// FollowerSystem.SendAway: minimum distance 1 and both radii (0.5) beside the path, on the follower's side first
			Vector3 position;
			Assert.True(MynosMovement.TryGetFallbackPosition(followerAgent, persecutee, follower.transform.position,
				Vector3.zero, new Vector3(0, 0, 10), 1f, 0.5f, out position, true, false, 0f));
			// x = 0 + 1 + 0.5 + 0.5 = 2, on the positive side, where the follower stands at x 0.2.
			Assert.True(position == new Vector3(2, 0, 5), "beside the path: " + position);

			var wall = new GameObject("Wall");
			wall.AddComponent<BoxCollider>();
			// The wall spans x 1.4..1.6, y 0..2 and z 3..7, between the path and (2, 0, 5). That
			// rules out that side, and the mirror point (-2, 0, 5) is taken.
			wall.transform.position = new Vector3(1.5f, 1, 5);
			wall.transform.localScale = new Vector3(0.2f, 2, 4);
			Assert.True(MynosMovement.TryGetFallbackPosition(followerAgent, persecutee, follower.transform.position,
				Vector3.zero, new Vector3(0, 0, 10), 1f, 0.5f, out position, true, false, 0f));
			Assert.True(position == new Vector3(-2, 0, 5), "the other side, the wall in the way: " + position);
		}
	}
}
