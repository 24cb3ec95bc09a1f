/*
 * Runs one asynchronous image search and shows the matching images as thumbnails in a resizable
 * window. StartSearch passes the search data to the search service. The service reports progress,
 * batches of found thumbnails and the end of the search through events. Each handler re-posts
 * itself to the UI thread with BeginInvoke before it touches any control. The Stop button's
 * Enabled flag is shared state: the service polls it as its stop signal, and it decides whether
 * the end message reads "Finished" or "Stopped". Closing asks before it stops a running search,
 * then disposes the thumbnails that were shown last.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using ImagingShop.Controls;
using ImagingShop.Forms;
using ImagingShop.Services;
using WelmeRa.Forms;
using PushButton = WelmeRa.Controls.PushButton;

namespace ImagingShop.Dialogs {
	public sealed class SearchResultsForm : System.Windows.Forms.Form {
    private System.Windows.Forms.StatusBar statusBar;
    private System.Windows.Forms.StatusBarPanel statusBarPanel;
    private System.Windows.Forms.Panel pStop;
    private System.Windows.Forms.Panel pThumbnails;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Panel pClose;

    /// <summary>
    /// Set by the first StartSearch and never cleared, so each form runs at most one search.
    /// </summary>
    private bool searchStarted;
    private ThumbnailControl thumbnailCtrl;
    /// <summary>
    /// Collects every thumbnail the service has delivered; the control is given clones of it while
    /// the search runs and this collection itself at the end.
    /// </summary>
    private ThumbnailCollection thumbnails = new ThumbnailCollection();
    private SearchService searchService = new SearchService();

    private PushButton bStop;
    private IImagingMainForm imagingMainForm;

    public SearchResultsForm(IImagingMainForm imagingMainForm)  {
      InitializeComponent();

      this.imagingMainForm = imagingMainForm;

      thumbnailCtrl = new ThumbnailControl();
      thumbnailCtrl.Dock = DockStyle.Fill;
      thumbnailCtrl.Parent = this.pThumbnails;

      bStop = new PushButton("Stop");
      bStop.Dock = DockStyle.Fill;
      bStop.Enabled = false;
      bStop.Parent = this.pStop;

      PushButton bClose = new PushButton("Close");
      bClose.Dock = DockStyle.Fill;
      bClose.Parent = this.pClose;

      MainClass.Language.Translate(this, this.Name);

      // The service calls this to ask whether it should stop; the answer comes from the Stop
      // button state.
      searchService.CheckStopEvent += new CommandInterface.CheckStopDelegate(SearchServiceOnCheckStop);
      searchService.ShowProgress += new CommandInterface.ShowProgressEventHandler(SearchServiceOnShowProgress);
      searchService.Finished += new CommandInterface.ShowProgressEventHandler(SearchServiceOnFinished);
      searchService.ThumbnailsUpdated += new CommandInterface.ShowProgressEventHandler(SearchServiceOnThumbnailsUpdated);

      thumbnailCtrl.OpenImage += new ThumbnailControl.OpenFileDelegate(ThumbnailControlOnOpenImage);
      bStop.Click += new System.EventHandler(ButtonStopOnClick);
      bClose.Click += new System.EventHandler(ButtonCloseOnClick);
    }

    public void StartSearch(SearchServiceData searchData) {
      if (searchStarted) {
        return;
      }
      searchStarted = true;
      // From here on, a disabled Stop button means the user stopped the search or it has finished.
      bStop.Enabled = true;
      statusBarPanel.Text = MainClass.Language.Translate("Preparing search...", this.Name);
      searchService.StartAsync(searchData);
    }

    /// <summary>
    /// True once Stop has been disabled, either by ButtonStopOnClick or by the finish handler.
    /// </summary>
    private bool SearchServiceOnCheckStop() {
      return !bStop.Enabled;
    }

    private void SearchServiceOnShowProgress(object obj, CommandInterface.ShowProgressEventArgs spea) {
      if (this.InvokeRequired) {
        this.BeginInvoke(
          new CommandInterface.ShowProgressEventHandler(SearchServiceOnShowProgress),
          new object[]{obj, spea}
        );
        return;
      }

      statusBarPanel.Text = spea.Message;
    }

    private void SearchServiceOnFinished(object obj, CommandInterface.ShowProgressEventArgs spea) {
      if (this.InvokeRequired) {
        this.BeginInvoke(
          new CommandInterface.ShowProgressEventHandler(SearchServiceOnFinished),
          new object[]{obj, spea}
        );
        return;
      }

      // Stop still enabled here means nobody pressed it, so the text is "Finished:"; after a click
      // it reads e.g. "Stopped: 12 image(s) found.", with each word part translated.
      statusBarPanel.Text = MainClass.Language.Translate(bStop.Enabled ? "Finished:" : "Stopped:", this.Name) + " " + thumbnails.Count + " " + MainClass.Language.Translate("image(s) found.", this.Name);
      bStop.Enabled = false;

      // The full collection replaces any clone shown so far, so batches that arrived while the
      // loader was busy appear now.
      thumbnailCtrl.Thumbnails = thumbnails;
    }

    private void SearchServiceOnThumbnailsUpdated(object obj, CommandInterface.ShowProgressEventArgs spea) {
      if (this.InvokeRequired) {
        this.BeginInvoke(
          new CommandInterface.ShowProgressEventHandler(SearchServiceOnThumbnailsUpdated),
          new object[]{obj, spea}
        );
        return;
      }

      SearchServiceData searchThumbnails = (SearchServiceData)spea.Data;
      // The service's list is locked while it is copied and emptied, so each thumbnail moves over
      // once and none is added in between.
      lock (searchThumbnails.thumbnails) {
        thumbnails.AddRange(searchThumbnails.thumbnails);
        searchThumbnails.thumbnails.Clear();
      }

      // The displayed set is replaced only while the control's loader is idle; a clone is passed
      // so later AddRange calls don't alter what the control is loading.
      if (!thumbnailCtrl.ThumbnailLoaderRunning) {
        thumbnailCtrl.Thumbnails = (ThumbnailCollection)thumbnails.Clone();
      }
    }

    private void ThumbnailControlOnOpenImage(string path) {
      // The chosen image path is handed to the main form as a one-element argument list.
      imagingMainForm.RunParams(new string[]{path});
    }

    private void ButtonStopOnClick(object obj, EventArgs ea) {
      // Disabling first makes SearchServiceOnCheckStop return true and makes the finish message
      // say "Stopped:".
      bStop.Enabled = false;
      searchService.Stop();
    }

    private void ButtonCloseOnClick(object obj, EventArgs ea) {
      Close();
    }

    protected override void OnClosing(CancelEventArgs cea) {
      if (searchService.IsRunning) {
        // Answering No cancels the close and the search keeps running; any other answer stops the
        // search.
        if (MainClass.Msg.Show(this, "Stop searching?", CommandInterface.MsgType.YesNo).Equals(DialogResult.No)) {
          cea.Cancel = true;
        } else {
          searchService.Stop();
        }
      }

      if (!cea.Cancel) {
        // The thumbnail loader is halted only when the form really closes.
        thumbnailCtrl.StopUpdating(false);
      }
    }

    protected override void OnClosed(EventArgs ea) {
      // The collection is detached from the control before its thumbnails are disposed, so the
      // control no longer holds disposed items.
      ThumbnailCollection thumbnails = thumbnailCtrl.Thumbnails;
      thumbnailCtrl.Thumbnails = null;

      foreach (Thumbnail thumbnail in thumbnails) {
        thumbnail.Dispose();
      }

      base.OnClosed(ea);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.statusBar = new System.Windows.Forms.StatusBar();
      this.statusBarPanel = new System.Windows.Forms.StatusBarPanel();
      this.pStop = new System.Windows.Forms.Panel();
      this.pThumbnails = new System.Windows.Forms.Panel();
      this.pClose = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel)).BeginInit();
      this.SuspendLayout();
      // 
      // statusBar
      // 
      this.statusBar.Location = new System.Drawing.Point(0, 432);
      this.statusBar.Name = "statusBar";
      this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel});
      this.statusBar.ShowPanels = true;
      this.statusBar.Size = new System.Drawing.Size(632, 22);
      this.statusBar.TabIndex = 0;
      // 
      // statusBarPanel
      // 
      this.statusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
      this.statusBarPanel.Width = 616;
      // 
      // pStop
      // 
      this.pStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.pStop.Location = new System.Drawing.Point(472, 400);
      this.pStop.Name = "pStop";
      this.pStop.Size = new System.Drawing.Size(74, 24);
      this.pStop.TabIndex = 1;
      // 
      // pThumbnails
      // 
      this.pThumbnails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pThumbnails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pThumbnails.Location = new System.Drawing.Point(8, 8);
      this.pThumbnails.Name = "pThumbnails";
      this.pThumbnails.Size = new System.Drawing.Size(616, 384);
      this.pThumbnails.TabIndex = 2;
      // 
      // pClose
      // 
      this.pClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.pClose.Location = new System.Drawing.Point(552, 400);
      this.pClose.Name = "pClose";
      this.pClose.Size = new System.Drawing.Size(74, 24);
      this.pClose.TabIndex = 3;
      // 
      // SearchResultsForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(632, 454);
      this.Controls.Add(this.pClose);
      this.Controls.Add(this.pThumbnails);
      this.Controls.Add(this.pStop);
      this.Controls.Add(this.statusBar);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(200, 240);
      this.Name = "SearchResultsForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Search Results";
      ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
