/*
 * Prints or previews the editor's current text as one Consolas paragraph in a FlowDocument.
 * CreateDocument builds a fresh document on each call, so the page sizes set by Print never carry
 * into a later preview.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;

namespace TCDWedge
{
    /// <summary>
    /// Prints the trace's text, or shows it as pages before printing.
    /// </summary>
    public class PrintManager
    {
        private readonly TextEditor _editor;

        public PrintManager(TextEditor editor)
        {
            _editor = editor;
        }

        private FlowDocument CreateDocument()
        {
            FlowDocument document = new FlowDocument(new Paragraph(new Run(_editor.Document.Text)));
            document.FontFamily = new FontFamily("Consolas");
            document.FontSize = 12;
            return document;
        }

        public void Print()
        {
            PrintDialog dialog = new PrintDialog();
            // ShowDialog returns a nullable bool. Only an explicit true from OK prints; Cancel or
            // closing the dialog gives false.
            if (dialog.ShowDialog() == true)
            {
                FlowDocument document = CreateDocument();
                // One column the width of the printable area on each page.
                document.PageWidth = dialog.PrintableAreaWidth;
                document.PageHeight = dialog.PrintableAreaHeight;
                document.ColumnWidth = dialog.PrintableAreaWidth;
                // The paginator splits the text into pages of the printable size, and the second
                // argument names the print job.
                dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, "DF2 Wedge");
            }
        }

        public void PrintPreview()
        {
            Window preview = new Window();
            preview.Title = "DF2 Wedge - Print Preview";
            preview.Owner = Window.GetWindow(_editor);
            // The preview document keeps its default page size, since only Print sets one.
            preview.Content = new FlowDocumentPageViewer { Document = CreateDocument() };
            preview.ShowDialog();
        }
    }
}
