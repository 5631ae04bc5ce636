/*
 * Defines the statement tree a trigger holds: an abstract Statement with five concrete kinds, each
 * reporting a fixed StatementType. If, For and While own nested List<Statement> bodies, so
 * statements nest recursively. If and While also test a Condition from the condition model, and
 * ActionBlock wraps an ActionBlock object. Like the conditions, these are serializable data whose
 * constructors leave no list or child null.
 */
using System;
using System.Xml.Serialization;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Triggers
{
	public interface IStatement
	{
		StatementType Type { get; }
		string SourceName { get; set; }
	}

	/// <summary>
	/// XmlInclude lists each concrete kind so XmlSerializer accepts any of them wherever Statement
	/// is declared, including inside nested bodies. A new statement kind needs an entry here, a
	/// member in StatementType, and an XmlArrayItem on TriggerData.Statements.
	/// </summary>
	[Serializable]
	[XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
    [XmlInclude(typeof(StatementIf))]
    [XmlInclude(typeof(StatementFor))]
    [XmlInclude(typeof(StatementWhile))]
    [XmlInclude(typeof(StatementNoOp))]
    [XmlInclude(typeof(StatementActionBlock))]
    public abstract class Statement : IStatement
	{
		public abstract StatementType Type { get; }

		/// <summary>
		/// The only stored member shared by all statements; it is serialized with whichever
		/// subclass holds it.
		/// </summary>
		public string SourceName { get; set; }
	}

	#region StatementNoOp
	[Serializable]
	[XmlType (Namespace=XmlPersistence.MynosNamespaceString)]
	public class StatementNoOp : Statement
	{
		public override StatementType Type {
			get {
				return StatementType.NoOp;
			}
		}

		public StatementNoOp()
		{
			this.Comment = string.Empty;
		}

		public string Comment { get; set; }
	}
	#endregion
	#region StatementIf
	[Serializable]
	[XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
	public class StatementIf : Statement
	{
		public override StatementType Type {
			get {
				return StatementType.If;
			}
		}

		/// <summary>
		/// Condition defaults to ConditionTrue and both branch lists start empty, so an untouched
		/// If holds no statements in either branch.
		/// </summary>
		public StatementIf()
		{
			this.Condition = new ConditionTrue();
			this.StatementsThen = new System.Collections.Generic.List<Statement>();
			this.StatementsElse = new System.Collections.Generic.List<Statement>();
		}

		public Condition Condition { get; set; }
		public System.Collections.Generic.List<Statement> StatementsThen { get; set; }
		public System.Collections.Generic.List<Statement> StatementsElse { get; set; }

	}
	#endregion
	#region StatementFor
	[Serializable]
	[XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
	public class StatementFor : Statement
	{
		public override StatementType Type {
			get {
				return StatementType.For;
			}
		}

		/// <summary>
		/// Defaults are Start 1, End 10 and Increment 1, with an empty loop variable name. The
		/// values are stored without checks, so an Increment of 0, or one whose sign moves away
		/// from End, is accepted here.
		/// </summary>
		public StatementFor()
		{
			this.Start = 1;
			this.End = 10;
			this.Increment = 1;
			this.VariableName = string.Empty;
			this.Statements = new System.Collections.Generic.List<Statement>();
		}

		public int Start { get; set; }
		public int End { get; set; }
		public int Increment { get; set; }
		public string VariableName { get; set; }
		public System.Collections.Generic.List<Statement> Statements { get; set; }
	}
	#endregion
	#region StatementWhile
	[Serializable]
	[XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
	public class StatementWhile : Statement
	{
		public override StatementType Type {
			get {
				return StatementType.While;
			}
		}

		/// <summary>
		/// Condition defaults to ConditionTrue, with an empty body.
		/// </summary>
		public StatementWhile()
		{
			this.Condition = new ConditionTrue();
			this.Statements = new System.Collections.Generic.List<Statement>();
		}

		public Condition Condition { get; set; }
		public System.Collections.Generic.List<Statement> Statements { get; set; }
	}
	#endregion
	#region StatementActionBlock
	[Serializable]
	[XmlType(Namespace=XmlPersistence.MynosNamespaceString)]
	public class StatementActionBlock : Statement
	{
		public override StatementType Type {
			get {
				return StatementType.ActionBlock;
			}
		}

		public StatementActionBlock()
		{
			this.ActionBlock = new ActionBlock();
		}

		public ActionBlock ActionBlock { get; set; }
	}
	#endregion
}
