/*
 * Drives the inventory and quick-save systems only through actions on the game's event manager. It
 * reads the results through event listeners, the inventory's queries and recorded save and load
 * requests. Each check comes after ProcessEvents, so it holds whether an action takes effect at
 * once or waits in the queue.
 */
using System.Collections.Generic;
using SharpUnit;
using Zallelia.Mynos.EventData;
using Zallelia.Mynos.Triggers;

namespace Zallelia.Mynos.Tests
{
	/// <summary>The inventory's items per character, and quick save and load.</summary>
	public class InventoryAndQuickSaveTests : MynosTestCase
	{
		[UnitTest]
		public void TestInventoryItems()
		{
			var inventory = Game.SystemManager.GetSystem<InventorySystem>();
			var added = new List<object>();
			// Records each ItemAdded payload in order, so the joined string checks both which
			// items were added and their order.
			Game.EventManager.RegisterListener(MynosEventType.ItemAdded, e => added.Add(e.EventData));
			Game.EventManager.FireImmediately(MynosActionType.SetMainCharacter, 1);
			Game.EventManager.FireImmediately(MynosActionType.AddItem, "key");
			Game.EventManager.FireImmediately(MynosActionType.AddItem, "map");
			Game.EventManager.ProcessEvents();
			Assert.Equal("key,map", string.Join(",", added));
			Game.EventManager.FireImmediately(MynosActionType.RemoveItem, "key");
			// The order matters. Key is removed before character 1's items are copied to character
			// 2, and 1 is cleared after the copy, so 2 keeps only map and 1 ends empty.
			Game.EventManager.FireImmediately(MynosActionType.CopyInventory, new IntIntData { FirstInt = 1, SecondInt = 2 });
			Game.EventManager.FireImmediately(MynosActionType.ClearInventory, 1);
			Game.EventManager.ProcessEvents();

			Assert.Equal(0, inventory.GetCurrentItemCount(1));
			Assert.Equal("map", string.Join(",", inventory.GetCurrentItemNames(2)));

			inventory.AddVariableToWatch(2, "coins");
			Game.VariableSystem.SetIntValue("coins", 3);
			Game.EventManager.ProcessEvents();
			// Once coins is watched for character 2, giving it a value adds to that character's
			// count: map plus one makes 2.
			Assert.Equal(2, inventory.GetCurrentItemCount(2));
		}

		[UnitTest]
		public void TestQuickSaveAndLoad()
		{
			var requests = new List<string>();
			Game.EventManager.RegisterListener(MynosActionType.SaveGame, e => requests.Add("save " + e.EventData));
			Game.EventManager.RegisterListener(MynosActionType.LoadGame, e => requests.Add("load " + e.EventData));

			// This QuickLoad comes before any quick save and produces no load request. The three
			// queued events therefore give two requests: the save, then a load of the same name.
			Game.EventManager.QueueEvent(MynosActionType.QuickLoad);
			Game.EventManager.QueueEvent(MynosActionType.QuickSave);
			Game.EventManager.QueueEvent(MynosActionType.QuickLoad);
			Game.EventManager.ProcessEvents();

			Assert.Equal(2, requests.Count);
			Assert.Equal(requests[0].Replace("save", "load"), requests[1]);
			Game.GetComponent<QuickSaveSystem>().SetQuickLoadStateName("12/24/2013 10:30");
			Game.EventManager.QueueEvent(MynosActionType.QuickLoad);
			Game.EventManager.ProcessEvents();
			// The quick-load name is changed before it is used: slashes become dashes and the
			// colon becomes a dot.
			Assert.Equal("load 12-24-2013 10.30", requests[2]);
		}
	}
}
