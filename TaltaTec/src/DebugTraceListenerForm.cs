/*
 * Shows Trace output in a text box on this form while it is open. A nested listener is added to
 * Trace.Listeners when the form loads and removed when it closes. WriteLine trims each message to
 * start at a trace level name and passes it to Write, which appends to the text box, marshalling
 * to the UI thread when called from another thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using JetBrains.Annotations;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Timer = System.Windows.Forms.Timer;

namespace TaltaTec
{
	public partial class DebugTraceListenerForm : RadForm
	{
		private class TextBoxTraceListener : TraceListener
		{
			private readonly RadTextBox textBox;

			public TextBoxTraceListener([NotNull] RadTextBox textBox) 
			{
				if (textBox == null)
				{
					throw new ArgumentNullException("textBox");
				}

				this.textBox = textBox;
			}

			/// <summary>
			/// Reporting false makes Trace lock around calls to this listener even when the global
			/// lock is turned off.
			/// </summary>
			public override bool IsThreadSafe
			{
				get { return false; }
			}

			public override void WriteLine(string message)
			{
				// Any exception is swallowed, so a display failure never reaches the code that is
				// tracing.
				try
				{
					if (!String.IsNullOrEmpty(message))
					{
						string displayMessage = message;
						// Level names are tried in enum declaration order, and the first name
						// found anywhere in the message wins, not the one at the earliest
						// position. For example, if the winning name starts at index 9, characters
						// 0 to 8 are dropped. If no name is found, the whole message is shown.
						foreach (var messageIndex in Enum.GetNames(typeof(TaltaTecTrace.TraceMessageLevel))
																.Select(messageLevel => message.IndexOf(messageLevel, StringComparison.Ordinal))
																.Where(messageIndex => messageIndex >= 0))
						{
							displayMessage = message.Substring(messageIndex);
							break;
						}

						Write(String.Format("{0}{1}", displayMessage, Environment.NewLine));
					}
				}
				catch
				{
				}
			}

			public override void Write(string message)
			{
				try
				{
					// Writes are skipped once the text box is disposing, since trace calls can
					// still arrive from other threads after the form closes.
					if (!String.IsNullOrEmpty(message) && (textBox != null) && !textBox.IsDisposed && !textBox.Disposing)
					{
						if (textBox.InvokeRequired)
						{
							// BeginInvoke queues the append on the UI thread without blocking the
							// tracing thread.
							textBox.BeginInvoke(new MethodInvoker(delegate
							{
								textBox.AppendText(message);
							}));
						}
						else
						{
							textBox.AppendText(message);
						}
					}
				}
				catch
				{
				}
			}
		}

		private TextBoxTraceListener textBoxTraceListener;
		private IContainer components;
		private RadTextBox traceListenerTextBox;

		public DebugTraceListenerForm()
		{
			InitializeComponent();

			traceListenerTextBox.Text = String.Empty;
		}

		private void DebugTraceListenerForm_Load(object sender, EventArgs e)
		{
			// The listener exists only between Load and FormClosing, so tracing reaches the text
			// box only while the form is shown.
			textBoxTraceListener = new TextBoxTraceListener(traceListenerTextBox);
			Trace.Listeners.Add(textBoxTraceListener);
		}

		private void DebugTraceListener_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (textBoxTraceListener != null)
			{
				// The listener is removed before the reference is cleared, which stops Trace from
				// calling into a text box that is about to be disposed.
				Trace.Listeners.Remove(textBoxTraceListener);
				textBoxTraceListener = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (textBoxTraceListener != null)
				{
					textBoxTraceListener.Dispose();
				}
			}

			base.Dispose(disposing);
		}
	}
}
