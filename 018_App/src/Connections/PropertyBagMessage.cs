/*
 * PropertyBag message carrying a non-generic Hashtable, null until set, whose keys and values are
 * untyped objects.
 */
using System.Collections;

namespace Connections
{
	public class PropertyBagMessage : TerminalMessage
	{
		private Hashtable properties;

		public override MessageType2 Code => MessageType2.PropertyBag;

		public Hashtable Properties
		{
			get
			{
				return properties;
			}
			set
			{
				properties = value;
			}
		}
	}
}
