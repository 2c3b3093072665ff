// Stand-in for the AvalonEdit editor control (ICSharpCode.AvalonEdit), only the members DF2 Wedge
// uses: a text box that shows its document's text and follows its changes. Line
// transformers are kept, not rendered: the stand-in shows plain text.
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        readonly TextBox _view = new TextBox
        {
            FontFamily = new FontFamily("Consolas"),
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        TextDocument _document;

        public TextEditor()
        {
            Content = _view;
            TextArea = new TextArea();
            Document = new TextDocument();
        }

        public bool IsReadOnly
        {
            get { return _view.IsReadOnly; }
            set { _view.IsReadOnly = value; }
        }

        public TextArea TextArea { get; private set; }

        public TextDocument Document
        {
            get { return _document; }
            set
            {
                if (_document != null)
                    _document.Changed -= DocumentChanged;
                _document = value;
                _document.Changed += DocumentChanged;
                _view.Text = _document.Text;
            }
        }

        void DocumentChanged(object sender, EventArgs e)
        {
            _view.Text = _document.Text;
        }

        public void ScrollToEnd()
        {
            _view.ScrollToEnd();
        }

        public void Clear()
        {
            _document.Text = string.Empty;
        }
    }
}
