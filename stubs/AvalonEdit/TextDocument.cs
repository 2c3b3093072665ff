// Stand-in for AvalonEdit's document model (ICSharpCode.AvalonEdit.Document), only the members
// DF2 Wedge uses. Lines end at CR LF, CR or LF; line numbers count from 1.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        string _text = string.Empty;

        public event EventHandler Changed;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                OnChanged();
            }
        }

        public int TextLength
        {
            get { return _text.Length; }
        }

        public int LineCount
        {
            get { return LineStarts().Count; }
        }

        /// <summary>The offset of a column of a line; a column of 0 or less gives the line's start.</summary>
        public int GetOffset(int line, int column)
        {
            return LineStarts()[line - 1] + Math.Max(column - 1, 0);
        }

        public void Insert(int offset, string text)
        {
            _text = _text.Insert(offset, text);
            OnChanged();
        }

        List<int> LineStarts()
        {
            List<int> starts = new List<int> { 0 };
            for (int i = 0; i < _text.Length; i++)
            {
                if (_text[i] == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n')
                    i++;
                if (_text[i] == '\r' || _text[i] == '\n')
                    starts.Add(i + 1);
            }
            return starts;
        }

        void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    public class DocumentLine
    {
        public int Offset { get; internal set; }

        public int EndOffset { get; internal set; }
    }
}
