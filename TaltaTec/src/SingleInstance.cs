using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TaltaTec
{
    /// <summary>
    /// Keeps one copy of the program running per user. The first copy holds a lock on a file;
    /// a second copy writes a signal file, which the first copy watches and answers by handing
    /// WM_SHOWFIRSTINSTANCE to its main window (this host has no broadcast window messages).
    /// </summary>
    internal static class SingleInstance
    {
        public const int WM_SHOWFIRSTINSTANCE = 0x8000 + 1; // WM_APP + 1

        private static readonly string BasePath = Path.Combine(Path.GetTempPath(), $"TaltaTec.{Environment.UserName}");
        private static FileStream lockFile;
        private static FileSystemWatcher signalWatcher;

        public static bool Start()
        {
            try
            {
                lockFile = new FileStream(BasePath + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                lockFile.Lock(0, 1);
            }
            catch (IOException)
            {
                lockFile?.Dispose();
                lockFile = null;
                return false;
            }

            signalWatcher = new FileSystemWatcher(Path.GetDirectoryName(BasePath), Path.GetFileName(BasePath) + ".show");
            signalWatcher.Created += OnShowFirstInstance;
            signalWatcher.Changed += OnShowFirstInstance;
            signalWatcher.EnableRaisingEvents = true;
            return true;
        }

        public static void ShowFirstInstance()
        {
            File.WriteAllText(BasePath + ".show", DateTime.Now.Ticks.ToString());
        }

        public static void Stop()
        {
            signalWatcher?.Dispose();
            signalWatcher = null;
            lockFile?.Dispose();
            lockFile = null;
        }

        private static void OnShowFirstInstance(object sender, FileSystemEventArgs e)
        {
            Form mainForm = InstrumentDisplayForm.GetInstance;
            if ((mainForm == null) || !mainForm.IsHandleCreated)
            {
                return;
            }

            // The message goes through the window's own WndProc on its UI thread, as a posted one would.
            MethodInfo wndProc = typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            mainForm.BeginInvoke((MethodInvoker) (() =>
                wndProc.Invoke(mainForm, new object[] { Message.Create(mainForm.Handle, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero) })));
        }
    }
}
