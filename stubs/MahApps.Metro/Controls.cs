// Stand-in for the MahApps.Metro UI library: only the members this program calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        /// <summary>
        /// The library draws its own title bar and close button whatever WindowStyle is set, so
        /// WindowStyle.None keeps the window's frame here.
        /// </summary>
        static MetroWindow()
        {
            WindowStyleProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(WindowStyle.SingleBorderWindow, null,
                (d, v) => (WindowStyle)v == WindowStyle.None ? WindowStyle.SingleBorderWindow : v));
        }

        /// <summary>
        /// ShowMaxRestoreButton and ShowMinButton are plain properties that hide no button here,
        /// unlike MahApps, where false hides the window's maximise/restore and minimise buttons.
        /// </summary>
        public bool ShowMaxRestoreButton { get; set; } = true;
        public bool ShowMinButton { get; set; } = true;
        /// <summary>
        /// GlowBrush is only stored here; MahApps draws a glow of this brush around the window's
        /// border.
        /// </summary>
        public Brush GlowBrush { get; set; }
    }

    /// <summary>A button that shows its Title as its content.</summary>
    public class Tile : Button
    {
        /// <summary>
        /// Setting Title replaces the button's Content here, whereas a MahApps Tile shows its Title
        /// as separate text beside its content.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(Tile),
            new PropertyMetadata(null, (d, e) => ((Tile)d).Content = e.NewValue));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    /// <summary>A check box whose checked state is the bindable IsOn.</summary>
    public class ToggleSwitch : CheckBox
    {
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(
            "IsOn", typeof(bool), typeof(ToggleSwitch),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => d.SetCurrentValue(IsCheckedProperty, (bool)e.NewValue)));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            SetCurrentValue(IsOnProperty, true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            SetCurrentValue(IsOnProperty, false);
        }
    }

    public class MetroAnimatedTabControl : TabControl
    {
    }

    public class MetroTabItem : TabItem
    {
    }

    public class MetroProgressBar : ProgressBar
    {
    }

    /// <summary>A progress bar that runs while IsActive is set.</summary>
    public class ProgressRing : ProgressBar
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing),
            new PropertyMetadata(false, (d, e) => ((ProgressRing)d).IsIndeterminate = (bool)e.NewValue));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }

    /// <summary>A text box whose text is read as the number Value (empty text is null), kept at or below Maximum.</summary>
    public class NumericUpDown : TextBox
    {
        /// <summary>
        /// Unlike the MahApps NumericUpDown, this one has no up/down buttons and no Minimum, so a
        /// value is only capped at Maximum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericUpDown)d).ShowValue(), (d, v) => ((NumericUpDown)d).Limit((double?)v)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private object Limit(double? v)
        {
            return v.HasValue && v.Value > Maximum ? Maximum : v;
        }

        private double? Parse()
        {
            double v;
            return double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v) ? v : (double?)null;
        }

        private void ShowValue()
        {
            // Text being typed that already reads as the value is left alone.
            if (Parse() != Value)
            {
                Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : "";
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double? v = Parse();
            if (v.HasValue || Text.Trim().Length == 0)
            {
                SetCurrentValue(ValueProperty, v);
                ShowValue();
            }
        }
    }
}
