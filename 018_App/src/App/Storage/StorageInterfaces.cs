/*
 * Declares three storage contracts: IQuoteStorage loads and saves BaseInterval lists for a
 * HistoryRequest, IFileNaming turns a request, or a time with a period, into folder paths and file
 * names, and IFileSystem reads, writes, checks and deletes files as raw bytes.
 */
using System;
using System.Collections.Generic;
using Charting3;

namespace App.Storage
{
	internal interface IQuoteStorage
	{
		string StoragePath { get; set; }
		void Initialize(HistoryRequest rhp);
		List<BaseInterval> LoadQuotes(HistoryRequest rhp, int? limit, HistoryRequest.RequestMode? orderBy);
		void SaveQuotes(List<BaseInterval> quotes, HistoryRequest rhp);
	}

	internal interface IFileNaming
	{
		string FolderName { get; set; }
		string GetPath(HistoryRequest rhp);
		List<string> GetFileNames(HistoryRequest rhp);
		string GetFileName(DateTime dt, int period);
		List<string> GetBackupNames(HistoryRequest rhp);
	}

	internal interface IFileSystem
	{
		void WriteBytes(string path, byte[] bytes);
		bool FileExists(string path);
		void DeleteFile(string path);
		byte[] ReadBytes(string path);
	}
}
