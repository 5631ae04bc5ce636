/*
 * Keeps bool, int and string variables by name in three separate AlcatrazDictionary tables, so the
 * same name can exist once in each type independently. Getters never throw on a missing name, and
 * setters add or overwrite. The serialized accessors hand out the tables themselves, so writing to
 * them changes this table.
 */
using System;
using System.Collections;

namespace Zallelia.Mynos.Collections
{
	/// <summary>
	/// The bool, int and string variables of the game or of a dialogue, by name; kept in savegames.
	/// </summary>
	[Serializable]
	public class VariableTable : IVariableTable
	{
		public VariableTable()
		{
			// Each table starts empty, so every getter returns its default until a setter runs for
			// that name.
			this.BoolVariableDictionary = new AlcatrazDictionary<string, bool>();
			this.IntVariableDictionary = new AlcatrazDictionary<string, int>();
			this.StringVariableDictionary = new AlcatrazDictionary<string, string>();
		}

		public AlcatrazDictionary<string, bool> BoolVariableDictionary { get; set; }
		public AlcatrazDictionary<string, int> IntVariableDictionary { get; set; }
		public AlcatrazDictionary<string, string> StringVariableDictionary { get; set; }

		public int BoolVarCount
		{
			get { return this.BoolVariableDictionary.GetCount(); }
		}

		public int IntVarCount
		{
			get { return this.IntVariableDictionary.GetCount(); }
		}

		public int StringVarCount
		{
			get { return this.StringVariableDictionary.GetCount(); }
		}

		/// <summary>
		/// A missing name reads as false, the same as a variable that was set to false.
		/// </summary>
		public bool GetBoolValue(string variableName)
		{
			bool value;
			this.BoolVariableDictionary.TryGetValue(variableName, out value);
			return value;
		}

		/// <summary>
		/// A missing name reads as 0, the same as a variable that was set to 0.
		/// </summary>
		public int GetIntValue(string variableName)
		{
			int value;
			this.IntVariableDictionary.TryGetValue(variableName, out value);
			return value;
		}

		public string GetStringValue(string variableName)
		{
			string value;
			// A missing name reads as an empty string, not null.
			return this.StringVariableDictionary.TryGetValue(variableName, out value) ? value : string.Empty;
		}

		public void SetBoolValue(string variableName, bool value)
		{
			this.BoolVariableDictionary.SetValue(variableName, value);
		}

		public void SetIntValue(string variableName, int value)
		{
			this.IntVariableDictionary.SetValue(variableName, value);
		}

		public void SetStringValue(string variableName, string value)
		{
			this.StringVariableDictionary.SetValue(variableName, value);
		}

		/// <summary>
		/// Returns the bool table's live key collection, so adding a new name while enumerating it
		/// throws.
		/// </summary>
		public IEnumerable BoolVariables()
		{
			return this.BoolVariableDictionary.Keys;
		}

		public IEnumerable IntVariables()
		{
			return this.IntVariableDictionary.Keys;
		}

		public IEnumerable StringVariables()
		{
			return this.StringVariableDictionary.Keys;
		}

		/// <summary>
		/// Returns the bool table itself, not a copy.
		/// </summary>
		public ISerializableDictionary<string, bool> GetSerializedBoolVariables()
		{
			return this.BoolVariableDictionary;
		}

		public ISerializableDictionary<string, int> GetSerializedIntVariables()
		{
			return this.IntVariableDictionary;
		}

		public ISerializableDictionary<string, string> GetSerializedStringVariables()
		{
			return this.StringVariableDictionary;
		}
	}
}
