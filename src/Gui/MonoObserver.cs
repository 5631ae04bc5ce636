/// <summary>
/// An observer of a MonoObservable, told of each change.
/// </summary>
public interface MonoObserver {

	/// <summary>
	/// data is whatever the sender passed, so receivers check its type before using it.
	/// </summary>
	void ObserverUpdate(MonoObservable sender, object data);
}
