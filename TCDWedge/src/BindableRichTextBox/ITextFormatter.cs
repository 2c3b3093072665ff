using System.Windows.Documents;

namespace TCDWedge.BindableRichTextBox
{
    /// <summary>
    /// Turns a FlowDocument into text of one format and back.
    /// </summary>
    public interface ITextFormatter
    {
        string GetText(FlowDocument document);

        void SetText(FlowDocument document, string text);
    }
}
