// Stand-in for the PdfiumViewer control, which is not served here. It opens the document through
// Docnet.Core (a served PDFium wrapper) to read its page count and page text, and keeps the page
// the reader is on; it draws no pages.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    public enum PdfViewerZoomMode { FitHeight, FitWidth, FitBest }

    public interface IPdfDocument : IDisposable
    {
        int PageCount { get; }
    }

    public class PdfDocument : IPdfDocument
    {
        private readonly Docnet.Core.Readers.IDocReader reader;

        private PdfDocument(Docnet.Core.Readers.IDocReader reader)
        {
            this.reader = reader;
        }

        public static PdfDocument Load(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new PdfDocument(DocLib.Instance.GetDocReader(memory.ToArray(), new PageDimensions(1.0)));
            }
        }

        public int PageCount => reader.GetPageCount();

        public string GetPdfText(int page)
        {
            using (var pageReader = reader.GetPageReader(page))
                return pageReader.GetText();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }

    public class CustomScrollControl : Control
    {
        public event ScrollEventHandler Scroll;

        protected void OnScroll(ScrollEventArgs e)
        {
            Scroll?.Invoke(this, e);
        }
    }

    public class PdfRenderer : CustomScrollControl
    {
        private int page;

        internal IPdfDocument Document { get; set; }

        public int Page
        {
            get { return page; }
            set
            {
                int last = Document == null ? 0 : Math.Max(0, Document.PageCount - 1);
                int old = page;
                page = Math.Max(0, Math.Min(value, last));
                OnScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, old, page, ScrollOrientation.VerticalScroll));
            }
        }
    }

    public class PdfViewer : UserControl
    {
        private IPdfDocument document;

        public PdfViewer()
        {
            Controls.Add(Renderer);
            Controls.Add(new ToolStrip());
        }

        public PdfRenderer Renderer { get; } = new PdfRenderer { Dock = DockStyle.Fill };

        public bool ShowBookmarks { get; set; }

        /// <summary>
        /// ShowBookmarks and ZoomMode are only stored in this stub, while the real PdfViewer
        /// applies them to its bookmark pane and its renderer's zoom.
        /// </summary>
        public PdfViewerZoomMode ZoomMode { get; set; }

        public IPdfDocument Document
        {
            get { return document; }
            set
            {
                document = value;
                Renderer.Document = value;
                Renderer.Page = 0;
            }
        }
    }
}
