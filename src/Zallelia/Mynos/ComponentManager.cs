/*
 * Keeps at most one component per integer entity id in a private dictionary. Adding rejects null
 * and rejects a second component for an id already present. Removal and lookup do not throw for a
 * missing id; they report it as false or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zallelia.Mynos {
	public class ComponentManager {
		public int ComponentCount {
			get { return components.Count; }
		}
		
		public void AddComponent(int entityId, IComponent component) {
			if (component == null) {
				throw new ArgumentNullException("component");
			} else if (!this.components.ContainsKey(entityId)) {
				this.components.Add(entityId, component);
			} else {
				// The message names the type of the rejected component, not the type of the one
				// already stored under that id.
				throw new ArgumentException(string.Format("A {0} has already been added to entity {1}.", component.GetType().ToString(), entityId));
			}
		}

		public bool RemoveComponent(int id) {
			return this.components.Remove(id);
		}

		public IComponent GetComponent(int id) {
			IComponent result;
			this.components.TryGetValue(id, out result);
			
			return result;
		}

		public IEnumerable Components() {
			foreach (var component in this.components.Values) {
				yield return component;
			}
		}
		
		private Dictionary<int, IComponent> components = new Dictionary<int, IComponent>();
	}
}
