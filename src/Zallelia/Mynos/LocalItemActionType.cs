namespace Zallelia.Mynos
{
	/// <summary>
	/// Local item have two actions: view and use.
	/// </summary>
	public enum LocalItemActionType
	{
		/// <summary>
		/// Use is 0, the default value; reordering members renumbers them.
		/// </summary>
		Use,
		View
	}
}
