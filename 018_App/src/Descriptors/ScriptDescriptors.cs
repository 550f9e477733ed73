namespace Descriptors {
	/// <summary>
	/// Every script item the editor lists has this shape. DescriptorType tells which of the Kind
	/// values a given item is.
	/// </summary>
	public interface IDescriptor {
		DescriptorSelector DescriptorType { get; }

		Runtime.Shared.ScriptVarTypes LinkType { get; set; }

		string Name { get; set; }

		string DragDropText { get; }

		string Module { get; }

		string IntelliSenseText { get; }

		int PositionInText { get; }

		string Key { get; }
	}

	public interface IFunctionDescriptor: IDescriptor {
		bool IsEntry { get; }

		Runtime.Shared.ScriptFuncType FunctType { get; set; }

		int ParamsCount { get; }

		IValueDescriptor GetFormalParameter(int index);

		IValueDescriptor ReturnValueDescriptor { get; }

		string DictionaryView { get; }
	}

	public interface IValueDescriptor: IDescriptor {
		string GetFormParType();
	}

	public enum DescriptorSelector {
		Kind0,
		Kind1,
		Kind2,
		Kind3,
		Kind4,
		Kind5,
		// The kinds by name: the editor's lists (functions, variables, inputs, constants) and the
		// descriptors' own names of the same kinds; a function's formal parameter is a kind of its own.
		Functions = Kind0,
		Function = Kind0,
		Variables = Kind1,
		VARIABLE = Kind1,
		enVariableDR = Kind1,
		Inputs = Kind2,
		Constants = Kind3,
		Constant = Kind3,
		Parameter = Kind4
	}
}
