using System.Collections;

namespace Zallelia.Mynos.Collections
{
	/// <summary>
	/// A table of bool, int and string variables.
	/// </summary>
	public interface IVariableTable
	{
		/// <summary>
		/// Number of bool variables in the table.
		/// </summary>
		int BoolVarCount { get; }
		/// <summary>
		/// Number of int variables in the table.
		/// </summary>
		int IntVarCount { get; }
		/// <summary>
		/// Number of string variables in the table.
		/// </summary>
		int StringVarCount { get; }
		/// <summary>
		/// Returns the value for a bool variable.
		/// </summary>
		/// <param name="variableName">The unique name of the variable</param>
		/// <returns>The assigned value or false if it does not exist</returns>
		bool GetBoolValue (string variableName);
		/// <summary>
		/// Returns the value for an int variable.
		/// </summary>
		/// <param name="variableName">The unique name of the variable</param>
		/// <returns>The assigned value or 0 if it does not exist</returns>
		int GetIntValue (string variableName);
		/// <summary>
		/// Returns the value for a string variable.
		/// </summary>
		/// <param name="variableName">The unique name of the variable</param>
		/// <returns>The assigned value or string.empty if it does not exist</returns>
		string GetStringValue (string variableName);
		/// <summary>
		/// Set the value for a bool variable.
		/// </summary>
		/// <param name="variableName">The unique name of the variable</param>
		/// <param name="value">The new value to assign</param>
		void SetBoolValue (string variableName, bool value);
		/// <summary>
		/// Set the value for an int variable.
		/// </summary>
		/// <param name="variableName">The unique name of the variable</param>
		/// <param name="value">The new value to assign</param>
		void SetIntValue (string variableName, int value);
		/// <summary>
		/// Set the value for a string variable.
		/// </summary>
		/// <param name="variableName">The unique name of the variable</param>
		/// <param name="value">The value to assign</param>
		void SetStringValue (string variableName, string value);
		/// <summary>
		/// Returns all bool variable names in the variable table.
		/// </summary>
		/// <returns>A collection of all bool variable names in the variable table</returns>
		IEnumerable BoolVariables ();
		/// <summary>
		/// Returns all int variable names in the variable table.
		/// </summary>
		/// <returns>A collection of all int variable names in the variable table</returns>
		IEnumerable IntVariables ();
		/// <summary>
		/// Returns all string variable names in the variable table.
		/// </summary>
		/// <returns>A collection of all string variable names in the variable table</returns>
		IEnumerable StringVariables ();
	}
}
