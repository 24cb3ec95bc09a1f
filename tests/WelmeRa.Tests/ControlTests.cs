/*
 * Tests of the WelmeRa controls, each placed on a form that is shown: NumberBox, NumberValidator,
 * TrackBoxText, and ToolBarControl built from buttons and from a menu. Shown hosts the controls
 * and pumps messages, Inner finds the nested TextBox or TrackBox a control uses, and Call invokes
 * protected event handlers through reflection to stand in for user input. The assembly attribute
 * runs these tests one at a time.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelmeRa.Components;
using WelmeRa.Controls;
using WelmeRa.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ControlTests
{
    static Form Shown(params Control[] controls)
    {
        Form form = new Form();
        foreach (Control c in controls) c.Parent = form;
        form.Show();
        // Pumping messages once lets the form show and lay out its controls before the test reads
        // them; the caller disposes the form.
        Application.DoEvents();
        return form;
    }

    static T Inner<T>(Control c) where T : Control
    {
        // The search is depth-first and returns the first control of type T, or null if there is
        // none.
        foreach (Control child in c.Controls)
        {
            if (child is T) return (T)child;
            T found = Inner<T>(child);
            if (found != null) return found;
        }
        return null;
    }

    static void Call(Control c, string method, EventArgs ea)
    {
        // The handler is looked up by the exact runtime type of ea, so the arguments must have the
        // handler's own parameter type, for example KeyPressEventArgs for OnKeyPress.
        c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { ea.GetType() }, null).Invoke(c, new object[] { ea });
    }

    [Fact]
    public void NumberBoxKeepsTypedNumberAndRefusesOtherText()
    {
        NumberBox nb = new NumberBox();
        using (Form form = Shown(nb))
        {
            TextBox tb = Inner<TextBox>(nb);
            tb.Text = "42";
            Assert.Equal(42, nb.Value);
            // Both "4x" and "150" are refused, so Value stays at the last accepted 42.
            tb.Text = "4x";
            Assert.Equal(42, nb.Value);
            tb.Text = "150";
            Assert.Equal(42, nb.Value);

            // A letter typed into the box is swallowed, a digit passes.
            KeyPressEventArgs letter = new KeyPressEventArgs('x'), digit = new KeyPressEventArgs('7');
            Call(tb, "OnKeyPress", letter);
            Call(tb, "OnKeyPress", digit);
            // Handled = true means the letter is swallowed and the digit passes through.
            Assert.True(letter.Handled);
            Assert.False(digit.Handled);
        }
    }

    [Fact]
    public void NumberValidatorReadsCommaOrDotAndChecksRange()
    {
        NumberValidator v = new NumberValidator("", "");
        // The range -10 to 10 decides what Valid accepts and where values are clamped.
        v.Minimum = -10;
        v.Maximum = 10;
        // A comma is read as a decimal point just as a dot is.
        Assert.Equal(1.25, v.GetCorrectValue("1,25"), 6);
        Assert.Equal(-2.5, v.GetCorrectValue("-2.5"), 6);
        Assert.False(v.Valid("1.2.3"));
        Assert.False(v.Valid("2-"));
        Assert.False(v.Valid("11"));
        // Text that is not a number gives the minimum, -10. A number, 123.4, above the maximum
        // comes back as the string "10".
        Assert.Equal(-10, v.GetCorrectValue("abc"));
        Assert.Equal("10", v.GetCorrectValue(123.4));
    }

    [Fact]
    public void TrackBoxTextKeepsBarAndTextInStep()
    {
        TrackBoxText tbt = new TrackBoxText("Radius", 0, 100);
        tbt.Width = 160;
        using (Form form = Shown(tbt))
        {
            TrackBox bar = Inner<TrackBox>(tbt);
            TextBox text = Inner<TextBox>(tbt);
            int changed = 0;
            tbt.ValueChanged += delegate { changed++; };

            // Setting Value in code moves both the bar and the text and raises ValueChanged once.
            tbt.Value = 42;
            Assert.Equal(42, bar.Value);
            Assert.Equal("42", text.Text);
            Assert.Equal(1, changed);

            // The user types into the box: the bar follows.
            text.Focus();
            // The box is focused and messages pumped before the edit, as they would be when a user
            // types.
            Application.DoEvents();
            text.Text = "30";
            Assert.Equal(30, bar.Value);
            Assert.Equal(30, tbt.Value);

            // The user clicks at the right end of the bar: the box follows.
            Call(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bar.Width - 1, 5, 0));
            Assert.Equal(100, bar.Value);
            Assert.Equal("100", text.Text);
            Assert.Equal(100, tbt.Value);
        }
    }

    [Fact]
    public void ToolBarReportsButtonClicks()
    {
        PushButton[] buttons = { new PushButton("A"), new PushButton(true), new PushButton("B") };
        ToolBarControl bar = new ToolBarControl(true, new ImageList(), buttons);
        bar.Size = new Size(200, 40);
        using (Form form = Shown(bar))
        {
            PushButton clicked = null;
            // ButtonClick passes the PushButton that was clicked.
            bar.ButtonClick += b => clicked = b;
            buttons[2].PerformClick();
            Assert.Same(buttons[2], clicked);
        }
    }

    [Fact]
    public void ToolBarBuiltFromMenuClicksTheMenuItem()
    {
        ImageList images = new ImageList();
        // Three images make icon indexes 1 and 2 valid.
        for (int i = 0; i < 3; i++) images.Images.Add(new Bitmap(16, 16));
        string done = null;
        MainMenu menu = new MainMenu(new MenuItem[] {
            new IconMenuItem("File", -1, delegate { }) });
        menu.MenuItems[0].MenuItems.Add(new IconMenuItem("Open", 1, (o, e) => done = "Open"));
        menu.MenuItems[0].MenuItems.Add(new IconMenuItem("No icon", -1, (o, e) => done = "No icon"));
        menu.MenuItems[0].MenuItems.Add(new IconMenuItem("Save", 2, (o, e) => done = "Save"));

        ToolBarControl bar = new ToolBarControl(false, menu.MenuItems, images, null, images, null, true);
        bar.Size = new Size(200, 40);
        using (Form form = Shown(bar))
        {
            // Only menu items with an icon index of 0 or more become buttons, so "No icon" (-1) is
            // left out and Buttons[1] is "Save".
            Assert.Equal(new[] { "Open", "Save" }, bar.Buttons.Select(b => b.ToString()).ToArray());
            bar.Buttons[1].PerformClick();
            // Clicking the button runs the handler of its menu item.
            Assert.Equal("Save", done);
        }
    }
}
