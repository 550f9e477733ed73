namespace Bytecode
{
	/// <summary>
	/// A folder scripts load from (ScriptUtilities.GetLoadFolderPath): the import, include,
	/// library, package and file folders under a base path; the other kinds (the module loader's
	/// search folders, the strategy and indicator folders) are the base path itself.
	/// </summary>
	public enum StepMode
	{
		rootFolder = 0,
		includeFolder = 1,
		internalIncludeFolder = 2,
		experts_librariesFolder = 3,
		libraries = 4,
		packagesFolder = 5,
		filesFolder = 6,
		Root = 7,
		Algorithms = 8,
		Vendors = 9,
		VendorBroker = 10,
		Default = 11,
		Module = 12,
		Strategy = 13,
		Indicator = 14
	}
}
