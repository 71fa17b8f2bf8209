/*
 * Wraps iTextSharp to count the pages of a PDF and to copy one page, a contiguous range or a
 * listed set of pages into a new PDF file. Each method opens its own PdfReader on the source path,
 * so every call reads the file again; Program calls getNumberOfPages once and then ExtractPage for
 * each page. The three extraction methods follow one pattern: size a Document from the first page
 * to copy, bind a PdfCopy to it and to a newly created output FileStream, open the Document,
 * import and add the pages, then close the Document and the reader. On failure they close the
 * stream and reader and rethrow, so errors reach the caller.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;

namespace jp.seldarix.telledex.PDFSlicer
{
    /// <summary>
    /// iTextSharpコントローラー
    /// </summary>
    class iTextSharpControllercs
    {
        /// <summary>
        /// PDFファイルのページ数を取得します。
        /// </summary>
        /// <param name="sourcePdfPath">PDF保存パス</param>
        /// <returns></returns>
        public int getNumberOfPages(string sourcePdfPath)
        {
            // Constructing the reader parses the file, so a file iTextSharp cannot read throws
            // here, before any count is returned.
            PdfReader reader = new PdfReader(sourcePdfPath);
            int numberOfPages = reader.NumberOfPages;
            // The reader is closed right after reading the count because later calls each open
            // their own reader.
            reader.Close();
            return numberOfPages;
        }

        /// <summary>
        /// 1ページ切り出し
        /// </summary>
        /// <param name="sourcePdfPath">PDF保存パス</param>
        /// <param name="outputPdfPath">切り出しPDF保存パス</param>
        /// <param name="pageNumber">切り出しページ番号（1ページ目は1）</param>
        /// <param name="password">PDFファイルにパスワードがかけられている場合は指定可能</param>
        public void ExtractPage(string sourcePdfPath, string outputPdfPath, int pageNumber, string password = "")
        {
            // Declared before the try so the catch block can close whichever of them was already
            // created.
            PdfReader reader = null;
            Document sourceDocument = null;
            PdfCopy pdfCopyProvider = null;
            PdfImportedPage importedPage = null;
            System.IO.FileStream outputStream = null;

            try
            {
                // PDFを読み込む
                reader = new PdfReader(sourcePdfPath);

                // PdfCopy, Document を作成。サイズ決定のため、Documentの初期化時に引数で切り出すページのサイズ情報を指定しています。
                sourceDocument = new Document(reader.GetPageSizeWithRotation(pageNumber));
                // FileMode.Create replaces any existing file at outputPdfPath.
                outputStream = new System.IO.FileStream(outputPdfPath, System.IO.FileMode.Create);
                // PdfCopy is attached before Open() so that the Document writes its output through
                // it into outputStream.
                pdfCopyProvider = new PdfCopy(sourceDocument, outputStream);

                //ドキュメントを開く
                sourceDocument.Open();

                // コピーするページを指定して
                importedPage = pdfCopyProvider.GetImportedPage(reader, pageNumber);
                // 新規ドキュメントに入れる
                pdfCopyProvider.AddPage(importedPage);

                // 各ファイルのハンドルを閉じる
                sourceDocument.Close();
                // The Document is closed first so PdfCopy can finish writing the new file while
                // the reader is still available; the reader is released afterwards.
                reader.Close();
            }
            catch (Exception e)
            {
                // 途中で失敗した場合も各ファイルのハンドルを閉じる
                outputStream?.Close();
                // Only the stream and reader are closed on failure, and an output file already
                // created stays on disk.
                reader?.Close();
                // Rethrowing hands the error to slice(), which shows it in a message box.
                throw e;
            }
        }

        /// <summary>
        /// 複数ページ切り出し
        /// </summary>
        /// <param name="sourcePdfPath">PDF保存パス</param>
        /// <param name="outputPdfPath">切り出しPDF保存パス</param>
        /// <param name="startPage">切り出し開始ページ番号（1ページ目は1）</param>
        /// <param name="endPage">切り出し終了ページ番号（1ページ目は1）</param>
        public void ExtractPages(string sourcePdfPath, string outputPdfPath, int startPage, int endPage)
        {
            // Same structure as ExtractPage, but copying every page from startPage through endPage
            // into one file.
            PdfReader reader = null;
            Document sourceDocument = null;
            PdfCopy pdfCopyProvider = null;
            PdfImportedPage importedPage = null;
            System.IO.FileStream outputStream = null;

            try
            {
                // PDFを読み込む
                reader = new PdfReader(sourcePdfPath);

                // PdfCopy, Document を作成。サイズ決定のため、Documentの初期化時に引数で切り出し開始ページのサイズ情報を指定しています。
                sourceDocument = new Document(reader.GetPageSizeWithRotation(startPage));
                // Page size is taken from startPage, so pages of other sizes keep their own sizes
                // through PdfCopy.
                outputStream = new System.IO.FileStream(outputPdfPath, System.IO.FileMode.Create);
                pdfCopyProvider = new PdfCopy(sourceDocument, outputStream);

                //ドキュメントを開く
                sourceDocument.Open();

                // Both ends are inclusive: startPage 2 and endPage 4 copy pages 2, 3 and 4 in that
                // order; if endPage is below startPage no page is added.
                for (int i=startPage; i <= endPage; i++)
                {
                    // コピーするページを指定して
                    importedPage = pdfCopyProvider.GetImportedPage(reader, i);
                    // 新規ドキュメントに入れる
                    pdfCopyProvider.AddPage(importedPage);
                }

                // 各ファイルのハンドルを閉じる
                sourceDocument.Close();
                reader.Close();
            }
            catch (Exception e)
            {
                // 途中で失敗した場合も各ファイルのハンドルを閉じる
                outputStream?.Close();
                // As in ExtractPage, only the stream and reader are closed before the exception is
                // rethrown.
                reader?.Close();
                throw e;
            }
        }

        /// <summary>
        /// 複数ページ切り出し
        /// </summary>
        /// <param name="sourcePdfPath">PDF保存パス</param>
        /// <param name="outputPdfPath">切り出しPDF保存パス</param>
        /// <param name="extractThesePages">切り出しページ番号のリスト（1ページ目は1）</param>
        public void ExtractPages(string sourcePdfPath, string outputPdfPath, int[] extractThesePages)
        {
            PdfReader reader = null;
            Document sourceDocument = null;
            PdfCopy pdfCopyProvider = null;
            PdfImportedPage importedPage = null;
            System.IO.FileStream outputStream = null;

            // The first entry of extractThesePages sets the page size, so an empty array throws
            // before the output file is created.
            try
            {
                // PDFを読み込む
                reader = new PdfReader(sourcePdfPath);

                // PdfCopy, Document を作成。サイズ決定のため、Documentの初期化時に引数でリスト先頭のページのサイズ情報を指定しています。
                sourceDocument = new Document(reader.GetPageSizeWithRotation(extractThesePages[0]));
                outputStream = new System.IO.FileStream(outputPdfPath, System.IO.FileMode.Create);
                pdfCopyProvider = new PdfCopy(sourceDocument, outputStream);

                //ドキュメントを開く
                sourceDocument.Open();

                // Pages are added in array order, not sorted, e.g. {3, 1} gives a file whose first
                // page is source page 3 and whose second is page 1.
                foreach (int pg in extractThesePages)
                {
                    // コピーするページを指定して
                    importedPage = pdfCopyProvider.GetImportedPage(reader, pg);
                    // 新規ドキュメントに入れる
                    pdfCopyProvider.AddPage(importedPage);
                }

                // 各ファイルのハンドルを閉じる
                sourceDocument.Close();
                reader.Close();
            }
            catch (Exception e)
            {
                // 途中で失敗した場合も各ファイルのハンドルを閉じる
                outputStream?.Close();
                // Same cleanup as the other methods: close what was opened, then rethrow to the
                // caller.
                reader?.Close();
                throw e;
            }
        }
    }
}
