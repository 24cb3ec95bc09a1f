/*
 * A tool window that shows the option controls of the current tool. Setting CurrentTool asks the
 * tool for its controls, puts each one on its own tab page and sizes the window to fit the
 * largest. When the tool is null or has no controls, a centered label is shown instead. The old
 * pages are emptied and their controls disposed on every change, and Translate updates the
 * caption, the label, the tab control and the current tool controls.
 */
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

using CommandInterface.Tools;

namespace ImagingShop.Forms
{
	public sealed class ToolOptionsForm : ToolForm
	{
        public const int DEFAULT_WIDTH  = 320;

        /// <summary>
        /// Size of the fallback label, and so of the window when no options exist.
        /// </summary>
        private const int LABEL_WIDTH   = 160;
        private const int LABEL_HEIGHT  = 24;

        /// <summary>
        /// Controls created by the current tool; this form disposes them when they are replaced.
        /// </summary>
        private CommandInterface.Tools.IToolControl[] toolControls;

        private CommandInterface.Tools.ITool currentTool;

        private Label label;
        private TabControl tabCtrl;

        public CommandInterface.Tools.ITool CurrentTool
        {
            get
            {
                return this.currentTool;
            }

            set
            {
                // Assigning the same non-null tool again is ignored, so its controls are not
                // rebuilt. Assigning null always clears, even when no tool was set.
                if ((value != null) && (value == this.currentTool))
                    return;

                this.currentTool = value;

                this.ToolControls = (value == null ? null : value.CreateControls());
            }
        }

        public bool HasToolControls
        {
            get
            {
                return (this.toolControls != null) && (this.toolControls.Length > 0);
            }
        }

        private CommandInterface.Tools.IToolControl[] ToolControls
        {
            set
            {
                if (this.toolControls != null)
                {
                    foreach (TabPage tabPage in this.tabCtrl.TabPages)
                    {
                        // Each page was given a single control below, at index 0; it is detached
                        // from the page before it is disposed.
                        Control ctrl = tabPage.Controls[0];

                        ctrl.Parent = null;
                        ctrl.Dispose();   
                    }

                    this.tabCtrl.TabPages.Clear();
                }

                this.toolControls = value;

                if ((value == null) || (value.Length == 0))
                {
                    // Only one of the label and the tab control is parented to the form at a time.
                    this.label.Parent = this;
                    this.tabCtrl.Parent = null;

                    // The window shrinks to the label's 160x24.
                    this.ClientSize = new Size(this.label.Width, this.label.Height);
                }
                else
                {
                    this.label.Parent = null;
                    this.tabCtrl.Parent = this;

                    Size size = new Size(0, 0);
                    // The tab order follows the order of the array the tool returned.
                    foreach (CommandInterface.Tools.IToolControl toolCtrl in value)
                    {
                        TabPage tabPage = new TabPage(toolCtrl.TabName);
                        Control ctrl = (Control)toolCtrl;

                        ctrl.Location = new Point(0, 0);
                        ctrl.Parent = tabPage;

                        // Width and height are maximized separately. For example, controls of
                        // 200x100 and 150x180 give 200x180.
                        if (size.Width < toolCtrl.DefaultSize.Width)
                            size.Width = toolCtrl.DefaultSize.Width;

                        if (size.Height < toolCtrl.DefaultSize.Height)
                            size.Height = toolCtrl.DefaultSize.Height;

                        this.transparentFrm.SetTransparency(tabPage, false);

                        this.tabCtrl.TabPages.Add(tabPage);
                    }

                    // The size is the largest default size among the tool controls, plus padding
                    // on both sides, plus the tab strip. Example: a 200x150 control with padding
                    // (6,3) and a 20-pixel tab gives 212x176. GetTabRect(0) needs at least one
                    // page, so an empty array is shown with the label above instead.
                    Size controlSize = new Size(
                            size.Width + (this.tabCtrl.Padding.X << 1),
                            size.Height + (this.tabCtrl.Padding.Y << 1) +
                                this.tabCtrl.GetTabRect(0).Height);

                    this.tabCtrl.Size = controlSize;
                    this.ClientSize = controlSize;
                }
            }
        }

		/// <summary>
		/// Passing false gives the window a fixed tool border.
		/// </summary>
		public ToolOptionsForm(MenuItem menuItem) : base(menuItem, false)
		{
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ToolOptionsForm";
			this.ShowInTaskbar = false;
            this.Text = "Tool Options";

            this.label = new Label();
            this.label.Location = new Point(0, 0);
            this.label.Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
            this.label.Parent = this;
            this.label.TextAlign = ContentAlignment.MiddleCenter;

            this.tabCtrl = new TabControl();
            this.tabCtrl.Location = new Point(0, 0);
            this.tabCtrl.Parent = this;

            // Both children are parented while SetTransparency runs and are detached afterwards;
            // setting CurrentTool later reattaches one of them.
            this.transparentFrm.SetTransparency();

            this.label.Parent = null;
            this.tabCtrl.Parent = null;
		}

        public void Translate()
        {
            // Both strings are looked up under this form's Name as the section.
            this.Text = MainClass.Language.Translate("Tool Options", this.Name);

            this.label.Text = MainClass.Language.Translate("no options available", this.Name);

            MainClass.Language.Translate(this.label, this.Name);
            MainClass.Language.Translate(this.tabCtrl, this.Name);

            // Only the controls existing at this moment are translated; a tool chosen later needs
            // another Translate call.
            if (this.toolControls != null)
            {
                foreach (CommandInterface.Tools.IToolControl ctrl in this.toolControls)
                    ctrl.Translate();
            }
        }
	}
}
