using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Triggers
{
	/// <summary>
	/// The actions of a trigger's action block, run one after the other, each after the delays of those before it.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = XmlPersistence.MynosNamespaceString)]
	public class ActionBlock
	{
		public ActionBlock()
		{
			this.Actions = new List<MynosEvent>();
		}

		/// <summary>
		/// Each element is written as an "Action" XML element. The constructor keeps Actions
		/// non-null until a setter or deserializer assigns null.
		/// </summary>
		[XmlArrayItem("Action")]
		public List<MynosEvent> Actions { get; set; }

		[XmlIgnore]
		public int ActionCount
		{
			// Throws NullReferenceException if Actions was set to null.
			get { return this.Actions.Count; }
		}

		public void AddAction(MynosEvent action)
		{
			this.Actions.Add(action);
		}
	}
}
