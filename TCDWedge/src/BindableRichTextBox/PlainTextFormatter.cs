/*
 * Reads or replaces a FlowDocument's whole content as plain text through a TextRange spanning its
 * start to end.
 */
using System.Windows.Documents;

namespace TCDWedge.BindableRichTextBox
{
    public class PlainTextFormatter : ITextFormatter
    {
        public string GetText(FlowDocument document)
        {
            // Formatting is dropped: only the characters of every block are returned.
            return new TextRange(document.ContentStart, document.ContentEnd).Text;
        }

        public void SetText(FlowDocument document, string text)
        {
            // The text replaces the whole content.
            new TextRange(document.ContentStart, document.ContentEnd).Text = text;
        }
    }
}
