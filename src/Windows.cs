/*
 * Provides three self-drawn WPF pieces: a small borderless, topmost notification window that fades
 * in, stays for a set time and fades out, plus a dropdown box and an animated on/off switch. The
 * notification window is styled and placed by ApplyConfig from a config object and the user's
 * light/dark setting, and ShowPill can be called from any thread because it runs its work through
 * the window's dispatcher. Each finished fade-out calls Program.TrimMemory. The dropdown opens a
 * Popup of clickable rows and reports picks through SelectionChanged. The switch flips on mouse
 * press, animates its color and thumb, and reports the new state through CheckedChanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Input;
using Microsoft.Win32;

namespace CopyApp
{
    class PillWindow : Window
    {
        /// <summary>
        /// Sets how long the pill stays fully shown; its Tick handler stops it, so it fires once
        /// per ShowPill and then starts the fade-out.
        /// </summary>
        private DispatcherTimer timer;
        private DoubleAnimation fadeOut;
        private DoubleAnimation fadeIn;
        private TextBlock textBlock;
        private TextBlock iconTextBlock;
        private System.Windows.Controls.Border mainBorder;

        /// <summary>
        /// Used with SetWindowLong in OnSourceInitialized to read, then extend, the native extended
        /// window style.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// The window starts at opacity 0 and ignores hit tests, so it is invisible until ShowPill
        /// fades it in. ApplyConfig's placement math uses the fixed 150x44 size.
        /// </summary>
        public PillWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = System.Windows.Media.Brushes.Transparent;
            Topmost = true;
            ShowInTaskbar = false;
            Width = 150;
            Height = 44;
            Opacity = 0;
            IsHitTestVisible = false;

            textBlock = new TextBlock
            {
                Text = "Copied",
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI Variable Display"),
                FontSize = 14,
                FontWeight = FontWeights.SemiBold,
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = VerticalAlignment.Center
            };

            iconTextBlock = new TextBlock
            {
                Text = "\uE8C8", // Segoe Fluent Icons CopySymbol
                FontFamily = new System.Windows.Media.FontFamily("Segoe Fluent Icons"),
                FontSize = 18,
                Foreground = System.Windows.Media.Brushes.White,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            mainBorder = new System.Windows.Controls.Border
            {
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 32, 32, 32)),
                BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 60, 60, 60)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8),
                Child = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children = { iconTextBlock, textBlock }
                }
            };
            Content = mainBorder;

            // 1.5 s is only the default; ApplyConfig replaces it with config.Duration.
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.5) };
            // The lambda reads the fadeOut field when the tick fires, so assigning fadeOut on the
            // next lines is in time.
            timer.Tick += (s, e) => { timer.Stop(); BeginAnimation(OpacityProperty, fadeOut); };

            // With only a target value set, the fade runs from whatever opacity is current, so a
            // pill cut off mid fade-in still fades out smoothly.
            fadeOut = new DoubleAnimation(0, TimeSpan.FromMilliseconds(200));
            fadeOut.Completed += (s, e) => { Program.TrimMemory(); };

            // Also target-only, so a repeat ShowPill during a fade-out reverses it from the
            // current opacity.
            fadeIn = new DoubleAnimation(1, TimeSpan.FromMilliseconds(150));
        }

        /// <summary>
        /// Applies display time, colors and screen position; call it before ShowPill so the pill
        /// appears with these settings.
        /// </summary>
        public void ApplyConfig(AppConfig config)
        {
            // Duration is in seconds, e.g. 2 gives two seconds at full opacity, plus the 150 ms
            // fade-in and 200 ms fade-out.
            timer.Interval = TimeSpan.FromSeconds(config.Duration);

            int activeTheme = config.Theme;
            // Theme 0 means follow the system: AppsUseLightTheme equal to 1 picks light (2), and a
            // missing key, a missing value, any other value or any exception keeps dark (1).
            if (activeTheme == 0)
            {
                activeTheme = 1; // Default to Dark
                try
                {
                    using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                    {
                        if (key != null)
                        {
                            var val = key.GetValue("AppsUseLightTheme");
                            // The (int) cast throws if the value is not a 32-bit integer; the
                            // empty catch then keeps dark.
                            if (val != null && (int)val == 1) activeTheme = 2;
                        }
                    }
                }
                catch { }
            }

            // Both branches assign new brushes, so calling ApplyConfig again switches themes in
            // either direction.
            if (activeTheme == 2)
            {
                mainBorder.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 243, 243, 243)); // Windows 11 Light
                mainBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 200, 200, 200));
                textBlock.Foreground = System.Windows.Media.Brushes.Black;
                iconTextBlock.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                mainBorder.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 32, 32, 32)); // Windows 11 Dark
                mainBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 60, 60, 60));
                textBlock.Foreground = System.Windows.Media.Brushes.White;
                iconTextBlock.Foreground = System.Windows.Media.Brushes.White;
            }

            // WorkArea is the primary screen's area without the taskbar, in device-independent
            // units; every position keeps a 50-unit gap from the edges it is near.
            double w = System.Windows.SystemParameters.WorkArea.Width;
            double h = System.Windows.SystemParameters.WorkArea.Height;
            double left = System.Windows.SystemParameters.WorkArea.Left;
            double top = System.Windows.SystemParameters.WorkArea.Top;

            // Positions 0 to 5 are bottom center, bottom right, bottom left, top right, top
            // center, top left. For a 1920x1040 work area at (0,0), position 0 gives Left
            // (1920-150)/2 = 885 and Top 1040-44-50 = 946. Any other value leaves Left and Top
            // unchanged.
            if (config.Position == 0) { Left = left + (w - Width) / 2; Top = top + h - Height - 50; }
            else if (config.Position == 1) { Left = left + w - Width - 50; Top = top + h - Height - 50; }
            else if (config.Position == 2) { Left = left + 50; Top = top + h - Height - 50; }
            else if (config.Position == 3) { Left = left + w - Width - 50; Top = top + 50; }
            else if (config.Position == 4) { Left = left + (w - Width) / 2; Top = top + 50; }
            else if (config.Position == 5) { Left = left + 50; Top = top + 50; }
        }

        /// <summary>
        /// Runs once the native window handle exists. Index -20 is GWL_EXSTYLE; OR-ing in
        /// WS_EX_NOACTIVATE (0x08000000) and WS_EX_TRANSPARENT (0x20) keeps the existing bits,
        /// stops the pill from taking focus and lets mouse input fall through to the windows
        /// beneath.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            int exStyle = GetWindowLong(hwnd, -20);
            SetWindowLong(hwnd, -20, exStyle | 0x08000000 | 0x00000020);
        }

        /// <summary>
        /// Invoke runs the block synchronously on the UI thread. Stopping and restarting the timer
        /// means a repeat call during display restarts the full duration rather than letting an
        /// earlier tick cut it short.
        /// </summary>
        public void ShowPill(string text, string icon = "\uE8C8")
        {
            this.Dispatcher.Invoke(() =>
            {
                textBlock.Text = text;
                iconTextBlock.Text = icon;
                // ShowPill never hides the window; after a fade-out it stays shown at opacity 0,
                // so later calls skip Show.
                if (!IsVisible) Show();
                timer.Stop();
                BeginAnimation(OpacityProperty, fadeIn);
                timer.Start();
            });
        }
    }

    /// <summary>
    /// A dropdown drawn as a Border holding the current text and an arrow glyph, with a Popup
    /// listing every item below it.
    /// </summary>
    class ModernComboBox : System.Windows.Controls.Border
    {
        private TextBlock selectedText;
        private System.Windows.Controls.Primitives.Popup popup;
        private StackPanel popupPanel;
        private List<string> items;
        private int _selectedIndex;
        public Action SelectionChanged;
        private bool wasOpen = false;
        /// <summary>
        /// The setter stores any value but updates the shown text only for an index inside the
        /// list.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set { _selectedIndex = value; if (value >= 0 && value < items.Count && selectedText != null) { selectedText.Text = items[value]; } }
        }
        /// <summary>
        /// Returns null for an empty list; otherwise it indexes items directly, so SelectedIndex
        /// must be in range.
        /// </summary>
        public string SelectedItem => items.Count > 0 ? items[SelectedIndex] : null;
        
        /// <summary>
        /// The items are copied once. The optional font applies to the shown text and to every
        /// popup row. The index starts at 0, showing the first item, or empty text when there are
        /// none.
        /// </summary>
        public ModernComboBox(IEnumerable<string> itemsList, System.Windows.Media.FontFamily itemFont = null)
        {
            items = new List<string>();
            items.AddRange(itemsList);
            
            Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(45, 45, 45));
            BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(55, 55, 55));
            BorderThickness = new Thickness(1);
            CornerRadius = new CornerRadius(4);
            Cursor = System.Windows.Input.Cursors.Hand;
            Height = 28;

            // A star column gives the text all remaining width, and an auto column fits the arrow.
            var grid = new System.Windows.Controls.Grid();
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });

            selectedText = new TextBlock { Text = items.Count > 0 ? items[0] : "", Foreground = System.Windows.Media.Brushes.White, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
            if (itemFont != null) selectedText.FontFamily = itemFont;
            System.Windows.Controls.Grid.SetColumn(selectedText, 0);
            grid.Children.Add(selectedText);

            var arrow = new TextBlock { Text = "\uE70D", FontFamily = new System.Windows.Media.FontFamily("Segoe Fluent Icons"), Foreground = System.Windows.Media.Brushes.White, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0), FontSize = 10 };
            System.Windows.Controls.Grid.SetColumn(arrow, 1);
            grid.Children.Add(arrow);

            this.Child = grid;

            popupPanel = new StackPanel();
            // The list scrolls once it is taller than 200 units; the scrollbar appears only then.
            var scroll = new System.Windows.Controls.ScrollViewer { Content = popupPanel, MaxHeight = 200, VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto };
            
            var popupBorder = new System.Windows.Controls.Border
            {
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(40, 40, 40)),
                BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(60, 60, 60)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(4),
                Child = scroll,
                Padding = new Thickness(0, 4, 0, 4)
            };

            // StaysOpen false makes any click outside the popup close it, which raises the Closed
            // handler below.
            popup = new System.Windows.Controls.Primitives.Popup
            {
                PlacementTarget = this,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                StaysOpen = false,
                Child = popupBorder,
                AllowsTransparency = true,
                PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade
            };
            // A press on the box that closes the popup sets wasOpen, so the mouse-up of the same
            // click does not reopen it. That mouse-up clears the flag.
            popup.Closed += (s, e) => { 
                // RenderSize as a Rect at (0,0) matches the box in its own coordinates. For
                // example, on a 28-high box a press at y 10 sets the flag and a press at y 40 does
                // not.
                wasOpen = System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed && new Rect(RenderSize).Contains(System.Windows.Input.Mouse.GetPosition(this)); 
            };

            PopulatePopup(itemFont);

            // The press is only marked handled; the popup opens on release, after Closed has had a
            // chance to set wasOpen.
            this.MouseLeftButtonDown += (s, e) => { e.Handled = true; };
            this.MouseLeftButtonUp += (s, e) => {
                // Opens unless this release ends the click that just closed the popup; the flag is
                // cleared on every release.
                if (!wasOpen) popup.IsOpen = true;
                wasOpen = false;
                e.Handled = true;
            };
        }

        /// <summary>
        /// Rebuilds one clickable row per item, each showing its text and an index into items; the
        /// constructor calls it once.
        /// </summary>
        private void PopulatePopup(System.Windows.Media.FontFamily itemFont)
        {
            popupPanel.Children.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                // The copy gives each row's handler its own index; the loop variable itself is one
                // variable shared by every iteration.
                int index = i;
                var itemBorder = new System.Windows.Controls.Border
                {
                    Background = System.Windows.Media.Brushes.Transparent,
                    Padding = new Thickness(8, 4, 8, 4),
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                
                var text = new TextBlock { Text = items[i], Foreground = System.Windows.Media.Brushes.White };
                if (itemFont != null) text.FontFamily = itemFont;
                itemBorder.Child = text;

                // A new gray brush on enter and transparent on leave give the hover highlight.
                itemBorder.MouseEnter += (s, e) => itemBorder.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(60, 60, 60));
                itemBorder.MouseLeave += (s, e) => itemBorder.Background = System.Windows.Media.Brushes.Transparent;
                // The SelectedIndex setter already updates the shown text. The popup is closed
                // before SelectionChanged runs, so handlers see the new index with the list shut.
                itemBorder.MouseLeftButtonUp += (s, e) => {
                    SelectedIndex = index;
                    selectedText.Text = items[index];
                    popup.IsOpen = false;
                    if (SelectionChanged != null) SelectionChanged();
                    e.Handled = true;
                };

                popupPanel.Children.Add(itemBorder);
            }
        }
    }

    /// <summary>
    /// A 40x20 rounded switch whose 14-unit thumb sits at left margin 3 when off and 23 when on; 40
    /// - 14 - 3 = 23 leaves equal 3-unit gaps at either end.
    /// </summary>
    class ToggleSwitch : System.Windows.Controls.Border
    {
        public bool IsChecked { get; private set; }
        public Action<bool> CheckedChanged;
        private System.Windows.Controls.Border thumb;

        public ToggleSwitch(bool initialState)
        {
            IsChecked = initialState;
            Width = 40;
            Height = 20;
            CornerRadius = new CornerRadius(10);
            Cursor = System.Windows.Input.Cursors.Hand;
            
            Background = new System.Windows.Media.SolidColorBrush(IsChecked ? System.Windows.Media.Color.FromRgb(0, 95, 184) : System.Windows.Media.Color.FromRgb(80, 80, 80));

            thumb = new System.Windows.Controls.Border
            {
                Width = 14,
                Height = 14,
                Background = System.Windows.Media.Brushes.White,
                CornerRadius = new CornerRadius(7),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = IsChecked ? new Thickness(23, 0, 0, 0) : new Thickness(3, 0, 0, 0)
            };
            
            Child = thumb;

            // It toggles on press without waiting for release. IsChecked has a private setter, so
            // after construction only clicks change it, and CheckedChanged receives the new state
            // after the animations start.
            this.MouseLeftButtonDown += (s, e) =>
            {
                IsChecked = !IsChecked;
                UpdateVisuals();
                if (CheckedChanged != null) CheckedChanged(IsChecked);
            };
        }

        /// <summary>
        /// A new brush seeded with the current color is assigned and animated. Reading Color
        /// returns the animated value, so a click during a running transition continues from the
        /// color on screen. The cast relies on Background always being a SolidColorBrush, as the
        /// constructor and this method set it.
        /// </summary>
        private void UpdateVisuals()
        {
            var thickness = IsChecked ? new Thickness(23, 0, 0, 0) : new Thickness(3, 0, 0, 0);
            var color = IsChecked ? System.Windows.Media.Color.FromRgb(0, 95, 184) : System.Windows.Media.Color.FromRgb(80, 80, 80);

            var brush = new System.Windows.Media.SolidColorBrush(((System.Windows.Media.SolidColorBrush)Background).Color);
            Background = brush;
            var colorAnim = new ColorAnimation(color, TimeSpan.FromMilliseconds(150));
            brush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, colorAnim);

            // The target-only margin animation slides the thumb from wherever it is, easing out
            // over 150 ms.
            var thumbAnim = new ThicknessAnimation(thickness, TimeSpan.FromMilliseconds(150)) 
            { 
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut } 
            };
            thumb.BeginAnimation(FrameworkElement.MarginProperty, thumbAnim);
        }
    }
}
