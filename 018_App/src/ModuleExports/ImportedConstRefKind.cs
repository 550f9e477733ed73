namespace ModuleExports
{
	/// <summary>
	/// What an imported constant reference of a compiled module points at (ImportedConstRef, the
	/// module's impConstRef entries): a constant value ("or"/"and" value), a value or array item
	/// of a code item, or a value or array item of a data holder.
	/// </summary>
	internal enum ImportedConstRefKind
	{
		enOR_ConstValue,
		enAND_ConstValue,
		enCVIT_Reference,
		enAVIT_Reference,
		enCV_CDR_Reference,
		enAV_CDR_Reference
	}
}
