/*
 * Runs whole games against small scenes and checks the movement, rotation, main-character,
 * follower, action-area and walk-to-point behaviour they produce. Each test places entities, adds
 * triggers that fire on GameStarted or on the events it wants to count, then calls StartGame.
 * Later steps are queued through Game.EventManager.QueueEvent or simulated with the mouse, and
 * RunFrames advances the game. The results are read back from transforms, the VariableSystem and
 * the log. The Scene and Dog helpers build the door and follower setups that several tests share,
 * and Click does the press-and-release of a mouse button.
 */
using SharpUnit;
using UnityEngine;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Math;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>Movement, the main character, switching, followers, action areas and walk-to points, from the start.</summary>
	public class MovementAndCharacterTests : GameRunTestCase
	{
		/// <summary>An entity of the scene, as Unity's scene would hold it.</summary>
		private static GameObject Entity(string name, int id, Vector3 position)
		{
			// The position is set after the two-argument overload has made the entity, so any
			// placement that overload does is replaced.
			GameObject entity = Entity(name, id);
			entity.transform.position = position;
			return entity;
		}

		private static MynosEvent SetTrue(string variable)
		{
			return Action(MynosActionType.SetBool, new SetBoolActionData(variable, true));
		}

		/// <summary>
		/// The tolerance is 0.05 world units and the bound is strict: expected (0,0,6) passes
		/// against (0,0,6.04) and fails against (0,0,6.05).
		/// </summary>
		private static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True(Vector3.Distance(expected, actual) < 0.05f, "expected " + expected + ", got " + actual);
		}

		[UnitTest]
		public void TestStraightLineMovementWalksOrRunsByDistance()
		{
			// The box has 6 units to cover to (0,0,6), while the ball is 2 units from the goal at
			// (5,0,2); the speed and run-distance actions are set before either move starts.
			var box = Entity("Box", 3, Vector3.zero);
			var ball = Entity("Ball", 4, new Vector3(5, 0, 0));
			var goal = Entity("Goal", 5, new Vector3(5, 0, 2));
			// Id 99 belongs to no entity here, so the first action checks that a move for an
			// absent mover neither logs IsMoving nor stops the actions after it.
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.MoveTowardsEntityWithoutNav, new IntIntFloatData(99, 5, 0)),
				Action(MynosActionType.SetCharacterWalkSpeed, 1f),
				Action(MynosActionType.SetCharacterRunSpeed, 6f),
				Action(MynosActionType.SetCharacterRunDistance, -5f),
				Action(MynosActionType.MoveToWithoutNav, new IntFloatVector3FData(3, 0, new Vector3F(0, 0, 6))),
				Action(MynosActionType.MoveTowardsEntityWithoutNav, new IntIntFloatData(4, 5, 0)));
			AddTrigger("Reached.xml", MynosEventType.DestinationReached, Action(MynosActionType.IncrementInt, "reached"));

			StartGame(40);

			AssertNear(new Vector3(0, 0, 6), box.transform.position);
			// At this point the 6-unit move must be finished while the 2-unit move is still more
			// than half a unit away, which the message calls walking the short way.
			Assert.True(Vector3.Distance(ball.transform.position, goal.transform.position) > 0.5f, "the short way is walked");
			RunFrames(40);
			AssertNear(goal.transform.position, ball.transform.position);
			// Two moves each reach their destination, so "reached" counts 2.
			Assert.Equal(2, Game.VariableSystem.GetIntValue("reached"));
			AssertLogged("Event CharacterMovementSpeedChanged: Data=6");
			AssertLogged("Event IsMoving: Data=3");
			AssertLogged("Event DestinationReached: Data=Int: 3, VectorThree: (0, 0, 6)");
			AssertLogged("Event HasStopped: Data=4");
			Assert.False(Log().Contains("Event IsMoving: Data=99"), "a mover that is not there");
			Assert.Equal(0, EngineHost.Exceptions.Count);
		}

		[UnitTest]
		public void TestClickOnHotspotWalksMainCharacterThere()
		{
			GameObject door, point;
			var joe = Scene(out door, out point);
			// With AutomaticRotateOnHotspotReached on, Joe must end at yaw 120, the walk-to
			// point's own rotation, and not facing the door.
			point.transform.rotation = Quaternion.Euler(0, 120, 0);
			door.GetComponent<HotspotComponent>().AutomaticRotateOnHotspotReached = true;
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.SetMainCharacter, 1));
			AddTrigger("Reached.xml", MynosEventType.HotspotReached, SetTrue("reached"));

			StartGame(3);
			// The mouse is aimed by projecting the door's world position through the main camera;
			// the position stays set for every later click.
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(door.transform.position));
			Click(0, 120);

			Assert.True(Game.VariableSystem.GetBoolValue("reached"));
			AssertNear(point.transform.position, joe.transform.position);
			Assert.True(Mathf.Abs(joe.transform.eulerAngles.y - 120) < 0.1f, "turned as the walk-to point: " + joe.transform.eulerAngles);
		}

		/// <summary>
		/// The button is held for one frame and released, then the given number of frames is run so
		/// the walk can finish before the asserts.
		/// </summary>
		private void Click(int button, int frames)
		{
			Input.SetMouseButton(button, true);
			RunFrames(1);
			Input.SetMouseButton(button, false);
			RunFrames(frames);
		}

		/// <summary>The main character (id 1) and a door hotspot (10) with its walk-to point (11), in front of the camera.</summary>
		private GameObject Scene(out GameObject door, out GameObject point)
		{
			// Joe is the only entity with a NavMeshAgent here; the walk-to point at (2,0,8) lies 2
			// units in front of the door at (2,0,10), on Joe's side.
			var joe = Entity("Joe", 1, new Vector3(0, 0, 5));
			joe.AddComponent<NavMeshAgent>();
			door = Entity("Door", 10, new Vector3(2, 0, 10));
			door.AddComponent<BoxCollider>();
			door.AddComponent<TextComponent>().Text = "door";
			point = Entity("DoorPoint", 11, new Vector3(2, 0, 8));
			point.AddComponent<MeshRenderer>();
			// The door's hotspot takes the point's WalkToPointComponent, which is what makes Joe
			// go to (2,0,8) and not to the door itself.
			door.AddComponent<HotspotComponent>().WalkToPoint = point.AddComponent<WalkToPointComponent>();
			return joe;
		}

		[UnitTest]
		public void TestRotations()
		{
			var box = Entity("Box", 3, Vector3.zero);
			var eye = Entity("Eye", 6, Vector3.zero);
			Entity("Target", 7, new Vector3(-3, 0, 0));
			var copy = Entity("Copy", 8, Vector3.zero);
			var model = Entity("Model", 9, Vector3.zero);
			// Rotated to yaw 200, so the copy should take yaw 200 from it.
			model.transform.rotation = Quaternion.Euler(0, 200, 0);
			// RotateToId turns the eye at the origin toward the target at (-3,0,0), a heading
			// along -x, which Unity reports as yaw 270. RotateTheSameAsId passes an offset of
			// (5,0,0), but only the y angle is asserted.
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.RotateTo, new IntVector3FData(3, new Vector3F(2, 90, 0))),
				Action(MynosActionType.RotateToId, new IntIntVector3FData { FirstInt = 6, SecondInt = 7, Vector3F = new Vector3F(0, 0, 0) }),
				Action(MynosActionType.RotateTheSameAsId, new IntIntVector3FData { FirstInt = 8, SecondInt = 9, Vector3F = new Vector3F(5, 0, 0) }));
			AddTrigger("Turned.xml", MynosEventType.RotateToFinished, Action(MynosActionType.IncrementInt, "turned"));

			StartGame(60);

			// One RotateToFinished per rotation action, so three in all.
			Assert.Equal(3, Game.VariableSystem.GetIntValue("turned"));
			Assert.True(Mathf.Abs(box.transform.eulerAngles.y - 90) < 0.1f, "RotateTo " + box.transform.eulerAngles);
			Assert.True(Mathf.Abs(eye.transform.eulerAngles.y - 270) < 0.1f, "RotateToId " + eye.transform.eulerAngles);
			Assert.True(Mathf.Abs(copy.transform.eulerAngles.y - 200) < 0.1f, "RotateTheSameAsId " + copy.transform.eulerAngles);
		}

		[UnitTest]
		public void TestStopEntityMovement()
		{
			var box = Entity("Box", 3, Vector3.zero);
			Entity("Crate", 4, Vector3.one);
			// After a one-second wait, box 3 is stopped on its way to z=10 and crate 4 is
			// destroyed while still moving.
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.MoveToWithoutNav, new IntFloatVector3FData(3, 3, new Vector3F(0, 0, 10))),
				Action(MynosActionType.MoveToWithoutNav, new IntFloatVector3FData(4, 3, new Vector3F(1, 1, 6))),
				Action(MynosActionType.Wait, 1f),
				Action(MynosActionType.StopEntityMovement, 3),
				Action(MynosActionType.DestroyEntity, 4));

			StartGame(80);
			Assert.Equal(0, EngineHost.Exceptions.Count);

			// The box must be partway along, between z=1 and z=5. The log must hold no
			// DestinationReached, so neither the stopped mover nor the destroyed one reports
			// arriving, and destroying a moving entity must raise no exception.
			Assert.True(box.transform.position.z > 1 && box.transform.position.z < 5, "stopped on the way: " + box.transform.position);
			Assert.False(Log().Contains("Event DestinationReached"), "stopped or destroyed on the way");
		}

		[UnitTest]
		public void TestNavMeshMovementAndSkippingACutscene()
		{
			var joe = Entity("Joe", 1, Vector3.zero);
			joe.AddComponent<NavMeshAgent>();
			var ann = Entity("Ann", 2, new Vector3(10, 0, 0));
			ann.AddComponent<NavMeshAgent>();
			var tree = Entity("Tree", 5, new Vector3(10, 0, 4));
			// The NavMeshAgent sits on a child of entity 6, not on the entity, so moving id 6 must
			// drive the child's agent.
			var catBody = new GameObject("CatBody");
			catBody.transform.parent = Entity("Cat", 6, new Vector3(-10, 0, 0)).transform;
			catBody.AddComponent<NavMeshAgent>();
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, 4))),
				Action(MynosActionType.MoveTowardsEntity, new IntIntData(2, 5)));
			AddTrigger("Reached.xml", MynosEventType.DestinationReached, Action(MynosActionType.IncrementInt, "reached"));

			StartGame(40);
			AssertNear(new Vector3(0, 0, 4), joe.transform.position);
			// MoveTowardsEntity sends Ann from (10,0,0) to the tree at (10,0,4).
			AssertNear(tree.transform.position, ann.transform.position);
			Assert.Equal(2, Game.VariableSystem.GetIntValue("reached"));

			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, 40)));
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(2, new Vector3F(10, 0, 40)));
			RunFrames(3);
			// The skip is queued three frames into 36-unit walks; two frames later both characters
			// must already stand at their destinations.
			Game.EventManager.QueueEvent(MynosActionType.SkipCutscene);
			RunFrames(2);
			AssertNear(new Vector3(0, 0, 40), joe.transform.position);
			AssertNear(new Vector3(10, 0, 40), ann.transform.position);
			Assert.False(Log().Contains("ERROR"), Log());

			// an agent on a child object stands while the game is paused, walks on after it and stops at the scene's end
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(6, new Vector3F(-10, 0, 40)));
			RunFrames(3);
			Game.EventManager.QueueEvent(MynosActionType.PauseGame, true);
			RunFrames(1);
			// Sampled one frame after the pause is queued, so that the pause is in effect before
			// the 10 frames that check the agent stays put.
			Vector3 paused = catBody.transform.position;
			RunFrames(10);
			AssertNear(paused, catBody.transform.position);
			Game.EventManager.QueueEvent(MynosActionType.PauseGame, false);
			RunFrames(10);
			Assert.True(catBody.transform.position.z > paused.z + 1, "walks on after the pause: " + catBody.transform.position);
			Game.EventManager.QueueEvent(MynosActionType.ChangeScene, "CED");
			RunFrames(1);
			Vector3 ended = catBody.transform.position;
			RunFrames(10);
			AssertNear(ended, catBody.transform.position);
		}

		[UnitTest]
		public void TestSetMainCharacterAndRooting()
		{
			GameObject door, point;
			var joe = Scene(out door, out point);
			// The ground box is centred at y=-1 with height 1, so its top face is at y=-0.5; the
			// clicks below aim at that height.
			var ground = new GameObject("Ground");
			ground.AddComponent<BoxCollider>();
			ground.transform.position = new Vector3(0, -1, 10);
			ground.transform.localScale = new Vector3(40, 1, 40);
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1),
				Action(MynosActionType.RootCharacterInPlace));
			AddTrigger("Reached.xml", MynosEventType.HotspotReached, SetTrue("reached"));
			AddTrigger("Changed.xml", MynosEventType.MainCharacterChanged, SetTrue("changed"));

			StartGame(3);
			Assert.Equal(1, Game.GetComponent<CharacterSystem>().MainCharacterId);
			Assert.True(Game.VariableSystem.GetBoolValue("changed"));
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(door.transform.position));
			Click(0, 3);
			// A rooted character fires HotspotReached within the 3 frames after the click without
			// leaving (0,0,5).
			Assert.True(Game.VariableSystem.GetBoolValue("reached"), "a rooted character reaches at once");
			AssertNear(new Vector3(0, 0, 5), joe.transform.position);
			Assert.True(Game.VariableSystem.GetBoolValue(ReservedVariable.CharacterRooted.ToString()));

			// The unroot is queued before the click, so the same click both unroots and starts the
			// walk; 60 frames are then allowed for it.
			Game.EventManager.QueueEvent(MynosActionType.UnrootCharacter);
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-2, -0.5f, 6)));
			Click(0, 60);
			Assert.False(Game.VariableSystem.GetBoolValue(ReservedVariable.CharacterRooted.ToString()));
			Assert.True(Vector3.Distance(new Vector3(-2, -0.5f, 6), joe.transform.position) < 1f, "walks to the ground clicked: " + joe.transform.position);

			Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(4, -0.5f, 12)));
			// Two clicks one frame apart on the same spot count as a double click and must place
			// Joe within 0.1 of it after a single frame.
			Click(0, 2);
			Click(0, 1);
			Assert.True(Vector3.Distance(new Vector3(4, -0.5f, 12), joe.transform.position) < 0.1f, "a double click puts him there: " + joe.transform.position);

			Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-2, -0.5f, 6)));
			Click(0, 60);
			Assert.True(Vector3.Distance(new Vector3(-2, -0.5f, 6), joe.transform.position) < 1f, "walks on after a double click: " + joe.transform.position);
		}

		[UnitTest]
		public void TestHotspotClickForms()
		{
			GameObject door, point;
			// Key 30 is a local item with its own walk-to point at (-2,0,8), to the left of the
			// door's point.
			var joe = Scene(out door, out point);
			var key = Entity("Key", 30, new Vector3(-2, 0, 10));
			key.AddComponent<BoxCollider>();
			key.AddComponent<TextComponent>().Text = "key";
			var keyPoint = Entity("KeyPoint", 31, new Vector3(-2, 0, 8));
			keyPoint.AddComponent<MeshRenderer>();
			key.AddComponent<LocalItemComponent>().WalkToPoint = keyPoint.AddComponent<WalkToPointComponent>();
			var ground = new GameObject("Ground");
			ground.AddComponent<BoxCollider>();
			ground.transform.position = new Vector3(0, -1, 10);
			ground.transform.localScale = new Vector3(40, 1, 40);
			AddTrigger("Start.xml", MynosEventType.GameStarted, Action(MynosActionType.SetMainCharacter, 1));
			foreach (MynosEventType reached in new[] { MynosEventType.LocalItemReached, MynosEventType.HotspotReachedSecondary,
				MynosEventType.HotspotReachedWithItem, MynosEventType.HotspotReachedWithLocalItem })
			{
				// Each trigger sets a bool named after its event, so the asserts can tell which of
				// the four reached forms fired.
				AddTrigger(reached + ".xml", reached, SetTrue(reached.ToString()));
			}

			StartGame(3);
			// Set after StartGame, so the two-click cursor mode only affects the clicks that
			// follow.
			Game.UseTwoClickCursor = true;
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(key.transform.position));
			Click(0, 60);
			AssertNear(keyPoint.transform.position, joe.transform.position);
			Assert.True(Game.VariableSystem.GetBoolValue("LocalItemReached"));
			// The reserved LocalItemReached variable holds the id of the item reached, here 30.
			Assert.Equal(30, Game.VariableSystem.GetIntValue(ReservedVariable.LocalItemReached.ToString()));

			Input.SetMousePosition(Camera.main.WorldToScreenPoint(door.transform.position));
			Click(0, 60);
			AssertNear(point.transform.position, joe.transform.position);
			// The door click comes right after the key was reached, and it must fire the
			// with-local-item form.
			Assert.True(Game.VariableSystem.GetBoolValue("HotspotReachedWithLocalItem"));

			// Clearing LocalItemClicked to -1 is what lets the right click on the door, still
			// under the mouse, fire the secondary form.
			Game.VariableSystem.SetIntValue(ReservedVariable.LocalItemClicked.ToString(), -1);
			Click(1, 5);
			Assert.True(Game.VariableSystem.GetBoolValue("HotspotReachedSecondary"));
			Game.VariableSystem.SetStringValue(ReservedVariable.ItemActive.ToString(), "Key");
			Click(0, 5);
			// With ItemActive set to "Key", a left click on the door fires the with-item form.
			Assert.True(Game.VariableSystem.GetBoolValue("HotspotReachedWithItem"));

			Game.VariableSystem.SetBoolValue("LocalItemReached", false);
			Game.VariableSystem.SetBoolValue("HotspotReachedSecondary", false);
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(key.transform.position));
			Click(0, 3);
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(0, -0.5f, 6)));
			// A ground click made while Joe is still walking to the key replaces that walk, so
			// LocalItemReached must stay false.
			Click(0, 60);
			Assert.False(Game.VariableSystem.GetBoolValue("LocalItemReached"), "the ground clicked on the way to the key");
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(key.transform.position));
			Click(0, 60);
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(door.transform.position));
			Click(1, 60);
			Assert.True(Game.VariableSystem.GetBoolValue("HotspotReachedSecondary"), "a secondary click after the key was reached");
		}

		[UnitTest]
		public void TestCharacterSwitching()
		{
			// The ids are large on purpose of the asserts, which read them back through
			// MainCharacterId.
			Entity("Joe", 1000136, Vector3.zero);
			Entity("Christine", 2000005, Vector3.one);
			// Switching is turned off before the second SwitchCharacter, so only the first switch
			// may happen and be counted.
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1000136),
				Action(MynosActionType.ChangeScene, "CED"),
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.SwitchCharacter),
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.EnableCharacterSwitch, false),
				Action(MynosActionType.SwitchCharacter));
			AddTrigger("Switched.xml", MynosEventType.CharacterSwitched, Action(MynosActionType.IncrementInt, "switched"));

			StartGame(30);
			var characters = Game.GetComponent<CharacterSystem>();
			// After the single switch, Christine is main and her scene is loaded, while Joe's
			// scene is kept in CurrentSceneJoe.
			Assert.Equal(2000005, characters.MainCharacterId);
			Assert.Equal("PID", Application.loadedLevelName);
			Assert.Equal("CED", Game.VariableSystem.GetStringValue("CurrentSceneJoe"));
			Assert.Equal(1, Game.VariableSystem.GetIntValue("switched"));
			Assert.False(Game.VariableSystem.GetBoolValue("CharacterSwitchEnabled"));
			AssertLogged("Event CharacterSwitchEnabled: Data=False");

			Game.EventManager.QueueEvent(MynosActionType.EnableCharacterSwitch, true);
			// Enable is queued before the switch so that the switch is allowed, and the switch
			// goes back to Joe and his stored scene.
			Game.EventManager.QueueEvent(MynosActionType.SwitchCharacter);
			RunFrames(5);
			Assert.Equal(1000136, characters.MainCharacterId);
			Assert.Equal("CED", Application.loadedLevelName);
			Assert.Equal("PID", Game.VariableSystem.GetStringValue("CurrentSceneChristine"));

			Game.EventManager.QueueEvent(MynosActionType.EnableCharacterSwitch, false);
			// Switching is disabled just before the new game, to prove that StartNewGame turns it
			// back on.
			Game.EventManager.QueueEvent(MynosActionType.StartNewGame);
			RunFrames(5);
			Assert.True(Game.VariableSystem.GetBoolValue("CharacterSwitchEnabled"), "a new game starts with switching enabled");
		}

		/// <summary>The main character (id 1) and its dog (2), a follower on the "Follower" layer, behind it.</summary>
		private static GameObject Dog(out GameObject joe)
		{
			joe = Entity("Joe", 1, Vector3.zero);
			joe.AddComponent<NavMeshAgent>();
			// The dog starts 2 units behind Joe, at z=-2.
			var dog = Entity("Dog", 2, new Vector3(0, 0, -2));
			dog.AddComponent<NavMeshAgent>();
			dog.AddComponent<BoxCollider>();
			dog.layer = LayerMask.NameToLayer("Follower");
			// Persecutee ties the follower to Joe's EntityComponent; the picking-up test later
			// checks that this link is unchanged.
			dog.AddComponent<FollowerComponent>().Persecutee = joe.GetComponent<EntityComponent>();
			return dog;
		}

		[UnitTest]
		public void TestFollowerKeepsItsDistanceAndDodges()
		{
			GameObject joe;
			var dog = Dog(out joe);
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1),
				Action(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, 12))));

			StartGame(100);
			// One unit is taken from the centre distance before the range check: a centre distance
			// of 3 gives 2, which lies inside [1, 3].
			float distance = Vector3.Distance(joe.transform.position, dog.transform.position) - 1f;
			Assert.True(distance >= 1f && distance <= 3f, "between minimum and maximum: " + distance);

			// Joe turns back through the dog, which must log ObstacleDetected for mover 1 and
			// follower 2 and step more than 1 unit sideways.
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, -5)));
			RunFrames(10);
			AssertLogged("Event ObstacleDetected: Data=FirstInt: 1, SecondInt: 2, ThirdInt: 0");
			Assert.True(Mathf.Abs(dog.transform.position.x) > 1f, "the dog steps aside: " + dog.transform.position);

			// walled in, the dog can't step aside when Joe turns back; it follows him all the same
			RunFrames(100);
			// Four walls are placed 1.5 units from the dog at 0, 90, 180 and 270 degrees and
			// raised 1 unit. Even i gives a wall 4 wide along x and thin along z; odd i gives the
			// reverse. For example, i=1 turns forward into (1,0,0), so that wall stands at
			// dog.x+1.5.
			for (int i = 0; i < 4; i++)
			{
				var wall = new GameObject("Wall");
				wall.AddComponent<BoxCollider>();
				wall.transform.position = dog.transform.position + Quaternion.Euler(0, 90 * i, 0) * Vector3.forward * 1.5f + Vector3.up;
				wall.transform.localScale = new Vector3(i % 2 == 0 ? 4 : 0.2f, 4, i % 2 == 0 ? 0.2f : 4);
			}
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, 12)));
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, -20)));
			RunFrames(120);
			// The prefix check counts both detections, the earlier one and the walled-in one, so
			// exactly one more is expected.
			Assert.Equal(2, Count("Event ObstacleDetected: Data=FirstInt: 1, SecondInt: 2"));
			distance = Vector3.Distance(joe.transform.position, dog.transform.position) - 1f;
			Assert.True(distance >= 1f && distance <= 3f, "follows from behind the walls: " + distance);

			// Stay is queued before Joe walks off, so the dog must remain within 1 unit of where
			// it stood.
			Game.EventManager.QueueEvent(MynosActionType.Stay, 2);
			Game.EventManager.QueueEvent(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, 30)));
			Vector3 stays = dog.transform.position;
			RunFrames(100);
			Assert.True(Vector3.Distance(stays, dog.transform.position) < 1f, "Stay: the dog follows no more");
		}

		[UnitTest]
		public void TestPickingUpAFollower()
		{
			GameObject joe, door, point;
			var dog = Dog(out joe);
			door = Entity("Door", 10, new Vector3(2, 0, 10));
			door.AddComponent<BoxCollider>();
			door.AddComponent<TextComponent>().Text = "door";
			door.AddComponent<HotspotComponent>();
			// The leash sits far away at (-50,0,0), and the door hotspot has no walk-to point.
			Entity("Leash", 30, new Vector3(-50, 0, 0)).AddComponent<LocalItemComponent>();
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.SetMainCharacter, 1),
				Action(MynosActionType.MoveTo, new IntVector3FData(1, new Vector3F(0, 0, 20))),
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.PickUpLocalItem, new IntIntData(30, 10)));

			// The mouse is placed before the start, so the pick-up finds it at screen point
			// (100,100).
			Input.SetMousePosition(new Vector3(100, 100, 0));
			StartGame(10);
			Assert.False(dog.GetComponent<Collider>().enabled);
			Assert.Equal(0, EngineHost.Exceptions.Count);
			// While carried, the dog's collider is off, and the dog is held 10 units along the ray
			// from the camera through the mouse.
			AssertNear(Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(10), dog.transform.position);
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(door.transform.position));
			RunFrames(3);
			// Moving the carried dog over the door logs FollowerHit with the door's id, 10.
			AssertLogged("Event FollowerHit: Data=10");

			// The same PickUpLocalItem queued a second time puts the dog down: its collider is
			// back on, and it stands near its starting spot between z=-2.1 and 0.
			Game.EventManager.QueueEvent(MynosActionType.PickUpLocalItem, new IntIntData(30, 10));
			RunFrames(2);
			Assert.True(dog.GetComponent<Collider>().enabled);
			Vector3 putDown = dog.transform.position;
			Assert.True(Mathf.Abs(putDown.x) < 0.01f && putDown.z > -2.1f && putDown.z < 0, "put down where it was picked up: " + putDown);
			Assert.Equal(joe.GetComponent<EntityComponent>(), dog.GetComponent<FollowerComponent>().Persecutee);
		}

		[UnitTest]
		public void TestActionArea()
		{
			var joe = Entity("Joe", 1, Vector3.zero);
			joe.AddComponent<CapsuleCollider>();
			// The Rigidbody lets Unity report trigger contacts between Joe's capsule and the
			// area's trigger box.
			joe.AddComponent<Rigidbody>();
			AddTrigger("Start.xml", MynosEventType.GameStarted,
				Action(MynosActionType.Wait, 0.2f),
				Action(MynosActionType.MoveToWithoutNav, new IntFloatVector3FData(1, 10, new Vector3F(0, 0, 12))));
			AddTrigger("Entered.xml", MynosEventType.ActionAreaEntered, Action(MynosActionType.SetBool, new SetBoolActionData("inside", true)));
			AddTrigger("Left.xml", MynosEventType.ActionAreaLeaved, Action(MynosActionType.SetBool, new SetBoolActionData("left", true)));

			StartGame(2);
			// The area is added only after the game has started. It spans z 5 to 7 (centre 6,
			// depth 2), across the path of Joe's move to z=12.
			var area = Entity("Porch", 20, new Vector3(0, 0, 6));
			area.transform.localScale = new Vector3(4, 4, 2);
			area.AddComponent<BoxCollider>().isTrigger = true;
			area.AddComponent<ActionAreaComponent>();
			RunFrames(28);
			Assert.True(Game.VariableSystem.GetBoolValue(ReservedVariable.InsideActionArea.ToString()));
			// TriggeringActionArea holds the area's id, and the logged event pairs area 20 with
			// entity 1.
			Assert.Equal(20, Game.VariableSystem.GetIntValue(ReservedVariable.TriggeringActionArea.ToString()));
			Assert.True(Game.VariableSystem.GetBoolValue("inside"));
			RunFrames(30);
			Assert.False(Game.VariableSystem.GetBoolValue(ReservedVariable.InsideActionArea.ToString()));
			Assert.True(Game.VariableSystem.GetBoolValue("left"));
			AssertLogged("Event ActionAreaEntered: Data=FirstInt: 20, SecondInt: 1");
		}

		[UnitTest]
		public void TestWalkToPointsOnTheNavMesh()
		{
			var navMesh = new GameObject("NavMesh");
			navMesh.AddComponent<BoxCollider>();
			// This thin box has its top face at y=0.1.
			navMesh.transform.localScale = new Vector3(40, 0.2f, 40);
			var point = Entity("Point", 11, new Vector3(2, 3, 8));
			point.AddComponent<MeshRenderer>();
			point.AddComponent<WalkToPointComponent>();
			point.AddComponent<WalkToPointCorrection>();
			var dragged = new GameObject("Dragged");
			dragged.transform.position = new Vector3(-2, 0, 8);
			// With autoPositionToNavMesh off, this correction must not snap the object down the
			// way the point's correction does.
			dragged.AddComponent<WalkToPointCorrection>().autoPositionToNavMesh = false;
			var joe = Entity("Joe", 1, new Vector3(0, 1, 5));
			var body = new GameObject("Visualization");
			body.transform.parent = joe.transform;
			// The child "Visualization" is what rotateOnNavMesh tilts; Joe's own transform is not
			// asserted.
			joe.AddComponent<RotateNavMeshAgent>().rotateOnNavMesh = true;

			StartGame(2);
			Assert.False(point.GetComponent<MeshRenderer>().enabled, "an invisible walk-to point");
			// The point, starting at y=3, must sit at y = 0.1 - 0.8 = -0.7, measured from the top
			// face at 0.1, and its renderer must be off.
			AssertNear(new Vector3(2, 0.1f - 0.8f, 8), point.transform.position);
			Assert.Equal("NavMeshTag", navMesh.tag);
			AssertNear(Vector3.zero, body.transform.eulerAngles);

			navMesh.transform.position = new Vector3(0, 1, 0);
			navMesh.transform.rotation = Quaternion.Euler(20, 0, 0);
			RunFrames(1);
			// After the mesh is raised to y=1 and tilted 20 degrees about x, the dragged object
			// must be at (-2,1,8).
			AssertNear(new Vector3(-2, 1, 8), dragged.transform.position);
			Assert.True(Vector3.Angle(body.transform.up, Vector3.up) > 10f, "tilted to the slope: " + body.transform.eulerAngles);

			navMesh.transform.position = new Vector3(0, -2, 0);
			navMesh.transform.rotation = Quaternion.Euler(0, 0, 60);
			RunFrames(1);
			// A 60-degree roll makes a slope too steep for the body to tilt to, and its rotation
			// must still hold no NaN.
			Assert.False(float.IsNaN(body.transform.rotation.x), "a slope too steep: " + body.transform.rotation);
		}
	}
}
