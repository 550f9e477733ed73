using System;

namespace AdvancedControls {

	/// <summary>
	/// Атрибут, для идентификации компонента после десериализации
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentNameAttribute : Attribute {
		private string name;

		/// <summary>
		/// Уникальный идентификатор для компонента
		/// </summary>
		public string Name {
			get => name;
			private set => name = value;
		}

		/// <summary>
		/// The name identifies the component after deserialization, so it must be unique among
		/// components.
		/// </summary>
		public ComponentNameAttribute(string name) {
			Name = name;
		}

		public override string ToString() {
			return Name;
		}
	}
}
