using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace TCDWedge
{
    /// <summary>
    /// Colours the document's text from startOffset up to endOffset with one brush.
    /// </summary>
    public class OffsetColorizer : DocumentColorizingTransformer
    {
        private readonly Brush _brush;
        private readonly int _startOffset;
        private readonly int _endOffset;

        public OffsetColorizer(Brush brush, int startOffset, int endOffset)
        {
            _brush = brush;
            _startOffset = startOffset;
            _endOffset = endOffset;
        }

        protected override void ColorizeLine(DocumentLine line)
        {
            // Only the part of the span that lies on this line is coloured here.
            int start = Math.Max(line.Offset, _startOffset);
            int end = Math.Min(line.EndOffset, _endOffset);
            if (start < end)
            {
                ChangeLinePart(start, end, element => element.TextRunProperties.SetForegroundBrush(_brush));
            }
        }
    }
}
