using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace TaltaTec
{
	partial class DebugTraceListenerForm
	{
		private void InitializeComponent()
		{
			this.traceListenerTextBox = new RadTextBox();
			((ISupportInitialize)(this.traceListenerTextBox)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// traceListenerTextBox
			// 
			this.traceListenerTextBox.Dock = DockStyle.Fill;
			this.traceListenerTextBox.Location = new Point(0, 0);
			this.traceListenerTextBox.Multiline = true;
			this.traceListenerTextBox.Name = "traceListenerTextBox";
			this.traceListenerTextBox.ReadOnly = true;
			this.traceListenerTextBox.Size = new Size(784, 462);
			this.traceListenerTextBox.TabIndex = 0;
			// 
			// DebugTraceListenerForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(784, 462);
			this.Controls.Add(this.traceListenerTextBox);
			this.Name = "DebugTraceListenerForm";
			this.Text = "Trace";
			this.Load += new EventHandler(this.DebugTraceListenerForm_Load);
			this.FormClosing += new FormClosingEventHandler(this.DebugTraceListener_FormClosing);
			((ISupportInitialize)(this.traceListenerTextBox)).EndInit();
			((ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
