/*
 * A flat, auto-sizing Windows Forms button whose background shows whether it can be clicked: gold
 * while enabled and light gray while disabled. The constructor sets the enabled look, and the
 * enabled-change override keeps the color in step from then on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FirmwareUpdate
{
    public class EVRARIAScanButton : Button
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components;

        public EVRARIAScanButton()
        {
            InitializeComponent();
            FlatStyle = FlatStyle.Flat;
            BackColor = Color.Gold;
            ForeColor = Color.Black;
            AutoSize = true;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The base call raises EnabledChanged before the color is updated, so handlers of that
            // event still see the previous background.
            base.OnEnabledChanged(e);
            // Change the background color based on the Enabled state
            BackColor = Enabled ? Color.Gold : Color.LightGray;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only the Container made in InitializeComponent and is released only
            // on an explicit Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
