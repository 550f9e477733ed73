namespace Actions
{
	/// <summary>
	/// What a symbol search is looking for as an option's underlier: any instrument (Default), or a strategy,
	/// in which case strategies themselves are not offered as results.
	/// </summary>
	public enum OptionUnderlierMode
	{
		Default,
		Strategy
	}
}
