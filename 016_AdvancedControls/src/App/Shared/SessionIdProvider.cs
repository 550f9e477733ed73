/*
 * Gives a new GUID string only when settings.xml and ClientApi.dll are both in the current
 * directory, and null otherwise.
 */
using System;
using System.IO;

namespace App.Shared
{
	public static class SessionIdProvider
	{
		/// <summary>
		/// The check runs once, when the type initializes, so files added later have no effect.
		/// </summary>
		static readonly bool clientFilesPresent = File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "settings.xml")) && File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "ClientApi.dll"));

		public static string CreateSessionGuid()
		{
			return clientFilesPresent ? Guid.NewGuid().ToString() : null;
		}
	}
}
