// Stand-in for AvalonEdit's text area and rendering types (ICSharpCode.AvalonEdit.Editing and
// .Rendering), only the members DF2 Wedge uses: the transformers are kept in the view, which
// shows plain text and does not run them.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea
    {
        public TextArea()
        {
            TextView = new TextView();
        }

        public TextView TextView { get; private set; }
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class TextView
    {
        public TextView()
        {
            LineTransformers = new List<DocumentColorizingTransformer>();
        }

        public IList<DocumentColorizingTransformer> LineTransformers { get; private set; }
    }

    public abstract class DocumentColorizingTransformer
    {
        protected abstract void ColorizeLine(DocumentLine line);

        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualLineElement> action)
        {
        }
    }

    public class VisualLineElement
    {
        public VisualLineElementTextRunProperties TextRunProperties { get; private set; }
    }

    public class VisualLineElementTextRunProperties
    {
        public void SetForegroundBrush(Brush foregroundBrush)
        {
        }
    }
}
