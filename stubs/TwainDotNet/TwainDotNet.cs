// Plain stand-in for TwainDotNet and the TWAIN scanner it drives: only the members that
// Dravilor.Osgb.Client names. Its scanner is a folder: the files of the folder named by the
// environment variable SCANNER_PAGES are the scanned pages, in file-name order.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwainDotNet.WinFroms;

namespace TwainDotNet
{
    public class Twain
    {
        readonly WinFormsWindowMessageHook _hook;
        public DataSourceManager _dataSourceManager = new DataSourceManager();

        public Twain(WinFormsWindowMessageHook hook)
        {
            _hook = hook;
        }

        public event EventHandler<TransferImageEventArgs> TransferImage;
        public event EventHandler<ScanningCompleteEventArgs> ScanningComplete;

        /// <summary>
        /// Returns at once; the pages then arrive on the form's message loop, one TransferImage
        /// each, followed by ScanningComplete.
        /// </summary>
        public void StartScanning(ScanSettings settings)
        {
            var folder = Environment.GetEnvironmentVariable("SCANNER_PAGES");
            if (!Directory.Exists(folder))
                throw new TwainException("No scanner was found (SCANNER_PAGES names no folder).");
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                _hook.Form.BeginInvoke((Action)(() => TransferImage?.Invoke(this, new TransferImageEventArgs { Image = Image.FromFile(file) })));
            _hook.Form.BeginInvoke((Action)(() => ScanningComplete?.Invoke(this, new ScanningCompleteEventArgs())));
        }
    }

    public class DataSourceManager
    {
        public DataSource DataSource { get; } = new DataSource();
    }

    public class DataSource
    {
        /// <summary>A folder holds nothing open.</summary>
        public void Close()
        {
        }
    }

    public class ScanSettings
    {
        public bool UseDocumentFeeder { get; set; }
        public bool ShowTwainUI { get; set; }
        public bool ShowProgressIndicatorUI { get; set; }
        public bool UseDuplex { get; set; }
        public ResolutionSettings Resolution { get; set; }
        /// <summary>The part of the page to scan; null for all of it.</summary>
        public object Area { get; set; }
        public bool ShouldTransferAllPages { get; set; }
        public RotationSettings Rotation { get; set; }
    }

    public class ResolutionSettings
    {
        public static readonly ResolutionSettings ColourPhotocopier = new ResolutionSettings();
    }

    public class RotationSettings
    {
        public bool AutomaticRotate { get; set; }
        public bool AutomaticBorderDetection { get; set; }
    }

    public class TransferImageEventArgs : EventArgs
    {
        public Image Image { get; set; }
    }

    public class ScanningCompleteEventArgs : EventArgs
    {
    }

    public class TwainException : Exception
    {
        public TwainException(string message) : base(message)
        {
        }
    }
}

namespace TwainDotNet.WinFroms
{
    public class WinFormsWindowMessageHook
    {
        public WinFormsWindowMessageHook(Form form)
        {
            Form = form;
        }

        public Form Form { get; }
    }
}
