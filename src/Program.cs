using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CopyApp
{
    static class Program
    {
        public static readonly string ConfigPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CopyApp", "config.xml");

        [DllImport("user32.dll")]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [STAThread]
        static void Main()
        {
            // The program lives in the background, so it keeps running with no window open.
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            var config = AppConfig.Load(ConfigPath);
            var pill = new PillWindow();
            pill.ApplyConfig(config);

            // A message-only window (parent HWND_MESSAGE, -3) is never shown but still receives
            // WM_CLIPBOARDUPDATE (0x031D) once registered as a clipboard listener.
            var source = new HwndSource(new HwndSourceParameters("CopyApp") { WindowStyle = 0, ParentWindow = new IntPtr(-3) });
            source.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (msg == 0x031D) pill.ShowPill("Copied");
                return IntPtr.Zero;
            });
            AddClipboardFormatListener(source.Handle);

            var tray = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Text = "CopyApp",
                ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(),
                Visible = true
            };
            tray.ContextMenuStrip.Items.Add("Settings", null, (s, e) => SettingsWindow.Open(config, pill));
            tray.ContextMenuStrip.Items.Add("Exit", null, (s, e) => app.Shutdown());
            tray.DoubleClick += (s, e) => SettingsWindow.Open(config, pill);

            app.Run();
            // Disposing after Run removes the tray icon on exit. TrimMemory collects garbage, so
            // this also keeps the icon and the listener alive until the app ends.
            tray.Dispose();
            source.Dispose();
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumSize, IntPtr maximumSize);

        public static void TrimMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // -1 for both sizes asks Windows to page out as much of the working set as it can.
            using (var process = Process.GetCurrentProcess())
                SetProcessWorkingSetSize(process.Handle, new IntPtr(-1), new IntPtr(-1));
        }
    }
}
