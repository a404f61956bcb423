using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BinaryKits.Zpl.Viewer;
using BinaryKits.Zpl.Viewer.Models;

namespace Xbp2NetService
{
    /// <summary>
    /// Sends raw text (ZPL, ESC/POS) to a printer through the Windows spooler, and renders ZPL labels
    /// into PNG files.
    /// </summary>
    public class ZplPrinter
    {
        private readonly string printerName;

        public ZplPrinter(string printerName)
        {
            this.printerName = printerName;
        }

        /// <summary>
        /// True only when every byte of the text reached the printer.
        /// </summary>
        public bool SendStringToPrinter(string text)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            if (!OpenPrinterA(printerName, out IntPtr printer, IntPtr.Zero))
            {
                return false;
            }
            int written = 0;
            try
            {
                DocumentInfo document = new DocumentInfo { DocumentName = "Raw document", DataType = "RAW" };
                if (StartDocPrinterA(printer, 1, document) == 0)
                {
                    return false;
                }
                if (StartPagePrinter(printer))
                {
                    WritePrinter(printer, bytes, bytes.Length, out written);
                    EndPagePrinter(printer);
                }
                EndDocPrinter(printer);
            }
            finally
            {
                ClosePrinter(printer);
            }
            return written == bytes.Length;
        }

        /// <summary>
        /// Renders the first label of the ZPL content into a PNG file; width and height are in
        /// millimetres. Content without a label, or one the analyzer finds errors in, gives false
        /// with the reason in errorMessage.
        /// </summary>
        public static bool Render(int dpmm, decimal width, decimal height, string content, string outputFile, ref string errorMessage)
        {
            PrinterStorage printerStorage = new PrinterStorage();
            AnalyzeInfo analyzeInfo = new ZplAnalyzer(printerStorage).Analyze(content);
            string[] errors = analyzeInfo.Errors ?? new string[0];
            if (analyzeInfo.LabelInfos.Length == 0)
            {
                errors = errors.Prepend("The content holds no label.").ToArray();
            }
            if (errors.Length > 0)
            {
                if (analyzeInfo.UnknownCommands?.Length > 0)
                {
                    errors = errors.Append("Unknown commands: " + string.Join(", ", analyzeInfo.UnknownCommands)).ToArray();
                }
                errorMessage = string.Join(" ", errors);
                return false;
            }
            ZplElementDrawer drawer = new ZplElementDrawer(printerStorage);
            byte[] png = drawer.Draw(analyzeInfo.LabelInfos[0].ZplElements, (double)width, (double)height, dpmm);
            File.WriteAllBytes(outputFile, png);
            return true;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DocumentInfo
        {
            public string DocumentName;
            public string OutputFile;
            public string DataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool OpenPrinterA(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern int StartDocPrinterA(IntPtr printer, int level, DocumentInfo document);

        [DllImport("winspool.drv", ExactSpelling = true)]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", ExactSpelling = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

        [DllImport("winspool.drv", ExactSpelling = true)]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", ExactSpelling = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", ExactSpelling = true)]
        private static extern bool ClosePrinter(IntPtr printer);
    }
}
