/*
 * Builds the settings window in code: one combo box per pill setting plus a startup toggle, each
 * laid out by AddRow. Open keeps at most one instance through a static field that is cleared on
 * close. The combo boxes write the chosen index or value into the shared AppConfig and then call
 * Apply. The toggle instead writes or removes a per-user Run registry value, which is not part of
 * the config file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace CopyApp
{
    /// <summary>
    /// A dark, fixed-size window with one row a setting. Each change is saved to the settings file
    /// and applied to the running pill at once.
    /// </summary>
    class SettingsWindow : Window
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Choices offered for Duration; a saved value is matched by exact equality, so one outside
        /// this list gets index -1.
        /// </summary>
        private static readonly double[] Durations = { 1, 1.5, 2, 3, 5 };
        /// <summary>
        /// The one open window, or null; its Closed handler clears it so the next Open builds a
        /// fresh one.
        /// </summary>
        private static SettingsWindow current;

        private readonly AppConfig config;
        private readonly PillWindow pill;
        private readonly StackPanel rows = new StackPanel { Margin = new Thickness(20) };

        /// <summary>Shows the settings, bringing an open window to the front instead of opening another.</summary>
        public static void Open(AppConfig config, PillWindow pill)
        {
            if (current == null)
            {
                current = new SettingsWindow(config, pill);
                current.Closed += (s, e) => current = null;
                current.Show();
            }
            // Runs on every call, so a window that is already open is brought to the front.
            current.Activate();
        }

        private SettingsWindow(AppConfig config, PillWindow pill)
        {
            this.config = config;
            this.pill = pill;
            Title = "CopyApp Settings";
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(32, 32, 32));
            Content = rows;

            // Item order matches the stored codes (0 system, 1 dark, 2 light), so the index is
            // saved as it is.
            var theme = new ModernComboBox(new[] { "System", "Dark", "Light" }) { Width = 160, SelectedIndex = config.Theme };
            theme.SelectionChanged = () => { config.Theme = theme.SelectedIndex; Apply(); };
            AddRow("Theme", theme);

            // In ApplyConfig's order of positions.
            var position = new ModernComboBox(new[] { "Bottom center", "Bottom right", "Bottom left", "Top right", "Top center", "Top left" }) { Width = 160, SelectedIndex = config.Position };
            position.SelectionChanged = () => { config.Position = position.SelectedIndex; Apply(); };
            AddRow("Position", position);

            var duration = new ModernComboBox(Durations.Select(d => d + " s")) { Width = 160, SelectedIndex = Array.IndexOf(Durations, config.Duration) };
            duration.SelectionChanged = () => { config.Duration = Durations[duration.SelectedIndex]; Apply(); };
            AddRow("Duration", duration);

            bool startsWithWindows;
            // Only the presence of the value decides the toggle's starting state; a missing key
            // counts as off.
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                startsWithWindows = key?.GetValue("CopyApp") != null;
            var startup = new ToggleSwitch(startsWithWindows);
            startup.CheckedChanged = on =>
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    // The path is quoted so a folder with spaces still launches, and passing false
                    // means removing an absent value does not throw. This setting goes to the
                    // registry, not through Apply.
                    if (on) key.SetValue("CopyApp", "\"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\"");
                    else key.DeleteValue("CopyApp", false);
                }
            };
            AddRow("Start with Windows", startup);
        }

        private void AddRow(string label, FrameworkElement control)
        {
            // With LastChildFill off, the label, docked left by default, keeps its natural width
            // while the control sits at the right edge.
            var row = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 6, 0, 6) };
            DockPanel.SetDock(control, Dock.Right);
            row.Children.Add(control);
            row.Children.Add(new TextBlock { Text = label, Foreground = System.Windows.Media.Brushes.White, VerticalAlignment = System.Windows.VerticalAlignment.Center });
            rows.Children.Add(row);
        }

        // Saved first, so the choice survives a restart, then applied to the next pill.
        private void Apply()
        {
            config.Save(Program.ConfigPath);
            pill.ApplyConfig(config);
        }
    }
}
