/*
 * Disposable token reader with a current token and a lookahead, peeking begun with StartPeek,
 * comment-handling options, collected errors and tag comments, and skipping of a block up to a
 * target token.
 */
using System;
using System.Collections.Generic;

namespace cx
{
	public interface IParser : IDisposable
	{
		aho Errors
		{
			get;
		}

		ahk Token
		{
			get;
		}

		ahk LookAhead
		{
			get;
		}

		string[] SpecialCommentTags
		{
			set;
			get;
		}

		bool SkipAllComments
		{
			set;
			get;
		}

		List<ahj> TagComments
		{
			get;
		}

		ahi SpecialTracker
		{
			get;
		}

		void StartPeek();

		ahk Peek();

		ahk NextToken();

		void SkipCurrentBlock(int targetToken);
	}
}
