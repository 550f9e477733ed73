namespace TalnoNor.Messages
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using FieldModel;

    // message 3
    internal class TextChunk : FieldSet, IComparable
    {
        /// <summary>
        /// Upper bound on the characters stored in one chunk.
        /// </summary>
        public const int MaxChunkLength = 10000;

        public TextChunk() : base(3) { }
        public TextChunk(App.Messaging.BinaryBuffer buffer) : base(3, buffer) { }
        public TextChunk(FieldSet fields) : base(3, fields) { }

        public string GetContent() { return GetString(Schema.Text); }
        public void SetContent(string content) { SetValue(Schema.Text, content); }
        public int GetSequence() { return GetInt(Schema.LineNumber); }
        public void SetSequence(int lineNumber) { SetValue(Schema.LineNumber, lineNumber); }

        /// <summary>
        /// Cuts text into chunks of at most MaxChunkLength characters, numbered from 0. Example:
        /// 25000 chars gives chunks of 10000, 10000 and 5000 with sequences 0, 1, 2. An empty
        /// string gives an empty list; null throws on Length.
        /// </summary>
        public static List<TextChunk> SplitText(string text)
        {
            // Capacity is only a hint; 25000/10000 gives 2 while 3 chunks are added.
            var fieldSets = new List<TextChunk>(text.Length / MaxChunkLength);
            int lineNum = 0;
            while (text.Length > 0)
            {
                int mlen = Math.Min(text.Length, MaxChunkLength);
                string line = text.Substring(0, mlen);
                text = text.Remove(0, mlen);
                var fs = new TextChunk();
                fs.SetContent(line);
                fs.SetSequence(lineNum++);
                fieldSets.Add(fs);
            }
            return fieldSets;
        }

        /// <summary>
        /// Rebuilds text from the id 3 groups of fieldSet, sorted by sequence so arrival order does
        /// not matter. With no groups it returns an empty string.
        /// </summary>
        public static string JoinContent(FieldSet fieldSet)
        {
            var fieldSetsOut = fieldSet.GetGroups(3);
            var fieldSets = new List<TextChunk>(fieldSetsOut.Count);
            for (int i = 0; i < fieldSetsOut.Count; i++)
                fieldSets.Add(new TextChunk(fieldSetsOut[i]));
            fieldSets.Sort();
            var sb = new StringBuilder();
            for (int i = 0; i < fieldSets.Count; i++)
                sb.Append(fieldSets[i].GetContent());
            return sb.ToString();
        }
        
        public int CompareTo(object obj)
        {
            // Comparing against a non-TextChunk counts as equal rather than throwing.
            TextChunk item = obj as TextChunk; if(item is null) { return 0; }
            return GetSequence().CompareTo(item.GetSequence());
        }
    }
}
