using System.Windows.Documents;

namespace TCDWedge.BindableRichTextBox
{
    /// <summary>
    /// Reads and writes the document as unformatted text.
    /// </summary>
    public class PlainTextFormatter : ITextFormatter
    {
        public string GetText(FlowDocument document)
        {
            return new TextRange(document.ContentStart, document.ContentEnd).Text;
        }

        public void SetText(FlowDocument document, string text)
        {
            // The text goes in before any existing content. Nothing is removed first.
            document.ContentStart.InsertTextInRun(text);
        }
    }
}
