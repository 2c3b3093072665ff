using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace TCDWedge.BindableRichTextBox
{
    /// <summary>
    /// Serializeds/deserializes data from a FlowDocument object to RTF string format 
    /// </summary>
    public class RtfFormatter : ITextFormatter
    {
        #region ITextFormatter Members

        /// <summary>
        /// Serializeds/deserializes data from a FlowDocument object to RTF string format 
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public string GetText(FlowDocument document)
        {
            // The range covers the whole document, so the entire content is saved as one RTF
            // string.
            TextRange r = new TextRange(document.ContentStart, document.ContentEnd);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                r.Save(memoryStream, DataFormats.Rtf);
                // Bytes are decoded with the system code page, while SetText encodes with ASCII;
                // RTF escapes non-ASCII text, which keeps a round trip intact.
                return Encoding.Default.GetString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Deserializes data from an RTF string to the RichTextBox control's native format
        /// </summary>
        /// <param name="document"></param>
        /// <param name="text"></param>
        public void SetText(FlowDocument document, string text)
        {
            try
            {
                // A null or empty string clears the document instead of being parsed as RTF.
                if (string.IsNullOrEmpty(text))
                {
                    document.Blocks.Clear();
                }
                else
                {
                    TextRange area = new TextRange(document.ContentStart, document.ContentEnd);
                    using (MemoryStream memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(text)))
                    {
                        area.Load(memoryStream, DataFormats.Rtf);
                    }
                }
            }
            catch
            {
                // Any load failure becomes this one exception, and the original cause is not kept.
                throw new InvalidDataException("Data provided is not in the correct RTF format.");
            }
        }
        #endregion ITextFormatter Members
    }
}
