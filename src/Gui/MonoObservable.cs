/*
 * Keeps a lazily created, duplicate-free list of observers and pushes a data object to each one on
 * NotifyObservers; subclasses read the protected list directly.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A monobehaviour observer pattern implementation
/// </summary>
public class MonoObservable : MonoBehaviour {
    
	protected List<MonoObserver> observers;

    public void AddObserver(MonoObserver observer) {
        if (observers == null) {
            observers = new List<MonoObserver>();
        }
        if (!observers.Contains(observer)) {
            observers.Add(observer);
        }
    }

    public void NotifyObservers(object data) {
        if (observers != null) {
            // Null entries are gathered and removed after the loop, because changing the list
            // while enumerating it would throw.
            List<MonoObserver> remove = new List<MonoObserver>();
            foreach (MonoObserver o in observers) {
                if (o != null) {
                    o.ObserverUpdate(this, data);
                }
                else {
                    remove.Add(o);
                }
            }

            foreach (MonoObserver o in remove) {
                observers.Remove(o);
            }
        }
    }

    public void RemoveObserver(MonoObserver obs) {
        // Removal is skipped in the editor, so there observers stay registered.
        if (obs != null && observers != null && !Application.isEditor) {
            observers.Remove(obs);
        }
    }
}
