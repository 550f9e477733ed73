/*
 * Declares the content-item contract and a static registry of two delegate fields that other code
 * assigns and invokes: ContentFactory turns a string and a long into an IContentItem, and
 * ContentCreated receives a MessageRecord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Serialization;

namespace App.Content2
{
	public enum ContentKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5
	}

	internal static partial class ContentRegistry
	{
		public static Func<string, long, IContentItem> ContentFactory;
		public static Action<MessageRecord> ContentCreated;
	}

	internal interface IContentItem : IJsonExportable
	{
		string ToStringView();
		ArrayList GetData();
		bool DisplayAdditionalButton { get; }
		string AdditionalButtionText { get; }
		int MessageCode { get; }
		object GetContent(List<IContentItem> inputList);
		ContentKind ContentType { get; }
		long Id { get; }
	}
}
