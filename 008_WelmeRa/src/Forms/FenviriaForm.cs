using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Controls;

namespace WelmeRa.Forms
{
    ///<summary>
    ///Manages a common form with OK, Cancel, Defaults, Apply
    ///</summary>
    public sealed class FenviriaForm
    {
        private Form parentFrm;

        private PushButton bOK;
        private PushButton bCancel;
        private PushButton bDefaults;
        private PushButton bApply;

        ///<value>
        ///Provides access to the internal OK button
        ///</value>
        public PushButton ButtonOK { get { return bOK; } }

        ///<value>
        ///Provides access to the internal Cancel button
        ///</value>
        public PushButton ButtonCancel { get { return bCancel; } }

        ///<value>
        ///Provides access to the internal Defaults button
        ///</value>
        public PushButton ButtonDefaults { get { return bDefaults; } }

        ///<value>
        ///Provides access to the internal Apply button
        ///</value>
        public PushButton ButtonApply { get { return bApply; } }

        ///<summary>
        ///Constructor
        ///</summary>
        ///<param name="parentFrm">Reference to the parent form</param>
        ///<param name="pOK">Panel that holds the OK button</param>
        ///<param name="pCancel">Panel that holds the Cancel button</param>
        ///<param name="pDefaults">Panel that holds the Defaults button</param>
        ///<param name="pApply">Panel that holds the Apply button</param>
        public FenviriaForm(Form parentFrm, System.Windows.Forms.Panel pOK, System.Windows.Forms.Panel pCancel,
                           System.Windows.Forms.Panel pDefaults, System.Windows.Forms.Panel pApply)
        {
            this.parentFrm = parentFrm;

            // Any panel may be null, and the matching button property then stays null.
            if (pOK != null)
            {
                bOK = new PushButton("OK");
                bOK.DialogResult = DialogResult.OK;
                bOK.Dock = DockStyle.Fill;
                bOK.Parent = pOK;
                // Enter clicks OK; its DialogResult closes a modal dialog with OK.
                parentFrm.AcceptButton = bOK;
            }

            if (pCancel != null)
            {
                bCancel = new PushButton("Cancel");
                bCancel.DialogResult = DialogResult.Cancel;
                bCancel.Dock = DockStyle.Fill;
                bCancel.Parent = pCancel;
                // Esc clicks Cancel.
                parentFrm.CancelButton = bCancel;
            }

            if (pDefaults != null)
            {
                // No DialogResult is set, so clicking this button does not close the dialog.
                bDefaults = new PushButton("Defaults");
                bDefaults.Dock = DockStyle.Fill;
                bDefaults.Parent = pDefaults;
            }

            if (pApply != null)
            {
                bApply = new PushButton("Apply");
                bApply.Dock = DockStyle.Fill;
                bApply.Parent = pApply;
            }

            // Add focus handler
            parentFrm.Activated += ParentFormOnActivated;
        }

        // prevent default focus on arg.ctrl from choosing labels
        private void ParentFormOnActivated(object obj, EventArgs ea)
        {
            // Runs on every activation, so focus returns to the first existing button in the order
            // OK, Cancel, Apply, Defaults.
            if (bOK != null) bOK.Focus();
            else if (bCancel != null) bCancel.Focus();
            else if (bApply != null) bApply.Focus();
            else if (bDefaults != null) bDefaults.Focus();
        }
    }

    ///<summary>
    ///Makes a form partly transparent while the mouse is outside it
    ///</summary>
    public sealed class TransparentForm
    {
        /// <summary>
        /// Static, so one value is shared by every instance and read on each leave, so a change
        /// takes effect at the next leave.
        /// </summary>
        private static double leaveOpacity = 0.75;
        private const double LEAVE_OPACITY = 0.75;
        private EventHandler ehMouseEnter;
        private EventHandler ehMouseLeave;
        private Form form;

        public static double LeaveOpacity
        {
            get { return leaveOpacity; }
            set { leaveOpacity = value; }
        }

        public TransparentForm(Form form)
        {
            this.form = form;
            ehMouseEnter = new EventHandler(OnMouseEnter);
            ehMouseLeave = new EventHandler(OnMouseLeave);
        }

        public void SetTransparency()
        {
            SetTransparency(form, true);
            form.AllowTransparency = true;
            // The form starts dimmed even if the pointer is already inside it, until the next
            // MouseEnter.
            form.Opacity = leaveOpacity;
        }

        public void RemoveTransparency()
        {
            RemoveTransparency(form);
            form.AllowTransparency = false;
            form.Opacity = 1.0;
        }

        public void SetTransparency(Control ctrl, bool baseControl)
        {
            // Only controls present at this call get the handlers, and every nested child is
            // covered through the recursion.
            ctrl.MouseEnter += ehMouseEnter;
            ctrl.MouseLeave += ehMouseLeave;

            foreach (Control c in ctrl.Controls)
                SetTransparency(c, false);
        }

        public void RemoveTransparency(Control ctrl)
        {
            ctrl.MouseEnter -= ehMouseEnter;
            ctrl.MouseLeave -= ehMouseLeave;

            foreach (Control c in ctrl.Controls)
                RemoveTransparency(c);
        }

        // make the form opaque when the mouse is inside its client area
        private void OnMouseEnter(object obj, EventArgs ea)
        {
            Point p = form.PointToClient(Control.MousePosition);

            // MouseEnter and MouseLeave also fire when the pointer crosses between the form and
            // its child controls, so opacity only changes after checking the pointer against the
            // client area. With a 300x200 client area, (299,199) counts as inside and (300,0) as
            // outside.
            if (p.X >= 0 && p.Y >= 0 && p.X < form.ClientSize.Width && p.Y < form.ClientSize.Height)
                form.Opacity = 1;
        }

        private void OnMouseLeave(object obj, EventArgs ea)
        {
            Point p = form.PointToClient(Control.MousePosition);

            // Leaving one control for another inside the form leaves opacity unchanged, because
            // the pointer is still within the client area.
            if (p.X < 0 || p.Y < 0 || p.X >= form.ClientSize.Width || p.Y >= form.ClientSize.Height)
                form.Opacity = leaveOpacity;
        }
    }
}
