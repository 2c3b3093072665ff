using System.Windows.Documents;
using System.Windows;
using System;
using System.IO;

namespace TCDWedge.BindableRichTextBox
{


    /// <summary>
    /// Formatter used to translate from a FlowDocument to and from Xaml.
    /// </summary>
    public class XamlFormatter : ITextFormatter
    {
        /// <summary>
        /// Takes in a FlowDocument and converts it's contents into Xaml and
        /// returns the resulting Xaml.
        /// </summary>
        /// <param name="document">Document to be converted to Xaml.</param>
        /// <returns>Returns Xaml translated from the FlowDocument.</returns>
        public string GetText(FlowDocument document)
        {
            TextRange textRange = new TextRange(document.ContentStart, document.ContentEnd);
            using (MemoryStream memoryStream = new MemoryStream())
            {
              
                textRange.Save(memoryStream, DataFormats.Xaml);
                // The XAML is saved as UTF-8 and decoded as such.
                return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Takes in a string and converts it into a FlowDocument.
        /// </summary>
        /// <param name="document">Document the text will be inserted to.</param>
        /// <param name="text">String to be converted into a FlowDocument.</param>
        public void SetText(FlowDocument document, string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    // An empty or null string clears the document rather than being parsed as
                    // XAML.
                    document.Blocks.Clear();
                }
                else
                {
                    TextRange textRange = new TextRange(document.ContentStart, document.ContentEnd);
                    // The text is encoded as UTF-8, as GetText decodes it. Any load failure is
                    // rethrown as InvalidDataException, and the original exception is lost.
                    using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))
                    {
                        textRange.Load(memoryStream, DataFormats.Xaml);
                    }
                }
            }
            catch
            {
                throw new InvalidDataException("Data provided is not in the correct Xaml format.");
            }
        }

    }




}
