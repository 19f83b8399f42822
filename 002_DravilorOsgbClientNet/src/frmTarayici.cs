/*
 * Modal form that runs one TWAIN scan. The constructor hooks TWAIN into this form's window
 * messages and subscribes handlers; Load starts scanning with fixed settings. Each transferred
 * page is appended to myImages, and the completion event closes the form, ending the caller's
 * ShowDialog so it can read the collected images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TwainDotNet;
using TwainDotNet.WinFroms;
using Dravilor.Osgb.Client.Net.Process;

namespace Dravilor.Osgb.Client.Net
{
    public class frmTarayici : Form
    {
        Twain _twain;
        ScanSettings _settings;
        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar2;
        /// <summary>
        /// Public so the caller can read the pages after the dialog closes; it starts empty rather
        /// than null, and null transfers are skipped.
        /// </summary>
        public List<System.Drawing.Image> myImages = new List<System.Drawing.Image>();

        public frmTarayici()
        {
            InitializeComponent();
            try
            {
                // InitializeComponent must run first because the hook attaches to this form's
                // window. If construction fails, the message is shown and _twain stays null, so
                // the later scan attempt in Load ends in its outer catch.
                _twain = new TwainDotNet.Twain(new WinFormsWindowMessageHook(this));
                _twain.TransferImage += new EventHandler<TransferImageEventArgs>((sender, args) =>
                {
                    if (args.Image != null)
                        myImages.Add(args.Image);
                });
                _twain.ScanningComplete += new EventHandler<ScanningCompleteEventArgs>((sender, args) =>
                {

                    // Re-enables the form and closes it, which returns control to the ShowDialog
                    // caller.
                    this.Enabled = true;
                    this.Close();
                });
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }


        private void frmTarayici_Load(object sender, EventArgs e)
        {
            try
            {
                // The form stays disabled while scanning is set up and started.
                this.Enabled = false;
                _settings = new TwainDotNet.ScanSettings();
                // No feeder, duplex on, no driver UI or progress UI, all pages transferred, and
                // automatic rotation and border detection off.
                _settings.UseDocumentFeeder = false;
                _settings.ShowTwainUI = false;
                _settings.ShowProgressIndicatorUI = false;
                _settings.UseDuplex = true;
                _settings.Resolution = ResolutionSettings.ColourPhotocopier;
                _settings.Area = null;
                _settings.ShouldTransferAllPages = true;
                _settings.Rotation = new RotationSettings
                {
                    AutomaticRotate = false,
                    AutomaticBorderDetection = false
                };
                try
                {
                    // Closes any data source still open before starting; errors from this close
                    // are ignored so scanning is still attempted.
                    try { _twain._dataSourceManager.DataSource.Close(); } catch (Exception) { }
                    _twain.StartScanning(_settings);
                }
                catch (TwainException ex)
                {
                    // Only TwainException shows a message box; other exceptions fall through to
                    // the outer catch, which just re-enables the form.
                    this.Enabled = true;
                    MessageBox.Show(ex.Message);
                }
                this.Enabled = true;
            }
            catch (Exception)
            {
                this.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the images in myImages are left for the
            // caller.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(-2, 30);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(529, 23);
            this.progressBar2.TabIndex = 1;
            // 
            // frmTarayici
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(531, 69);
            this.Controls.Add(this.progressBar2);
            this.Name = "frmTarayici";
            this.Text = "frmTarayici";
            this.Load += new System.EventHandler(this.frmTarayici_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
