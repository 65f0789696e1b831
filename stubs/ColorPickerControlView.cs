// Stand-in for the outside library CustomWPFColorPicker (colour picker control), which no package registry serves:
// a plain colour picker built in code: a preview swatch plus red, green and blue sliders (0..255).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomWPFColorPicker
{
    /// <summary>
    /// A colour picker built in code: the constructor lays out a 48-pixel swatch and red, green and
    /// blue sliders. ShowColor copies CurrentColor into them while bUpdating is set, so the slider
    /// handler ignores those moves. A move by the user builds a new brush that keeps the old alpha
    /// and raises ColorChanged, while setting CurrentColor in code raises nothing.
    /// </summary>
    public class ColorPickerControlView : UserControl
    {
        private SolidColorBrush currentColor = new SolidColorBrush(Color.FromRgb(0x1E, 0x5A, 0x96));

        private Border swatch;
        private Slider sliderRed;
        private Slider sliderGreen;
        private Slider sliderBlue;

        // true while the sliders are moved by code, not by the user
        private bool bUpdating = false;

        public event EventHandler ColorChanged;

        public ColorPickerControlView()
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;

            // preview
            swatch = new Border();
            swatch.Width = 48;
            swatch.Height = 48;
            swatch.BorderBrush = Brushes.Gray;
            swatch.BorderThickness = new Thickness(1);
            swatch.VerticalAlignment = VerticalAlignment.Top;
            panel.Children.Add(swatch);

            // sliders
            Grid grid = new Grid();
            grid.Margin = new Thickness(8, 0, 0, 0);
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(180) });

            sliderRed = AddSlider(grid, 0, "Red:");
            sliderGreen = AddSlider(grid, 1, "Green:");
            sliderBlue = AddSlider(grid, 2, "Blue:");
            panel.Children.Add(grid);

            this.Content = panel;

            ShowColor();
        }

        // the chosen colour; never null
        public SolidColorBrush CurrentColor
        {
            get
            {
                return currentColor;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                currentColor = value;
                ShowColor();
            }
        }

        // one row: label and slider 0..255
        private Slider AddSlider(Grid grid, int row, String label)
        {
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            TextBlock text = new TextBlock();
            text.Text = label;
            text.VerticalAlignment = VerticalAlignment.Center;
            text.Margin = new Thickness(0, 0, 8, 0);
            Grid.SetRow(text, row);
            Grid.SetColumn(text, 0);
            grid.Children.Add(text);

            Slider slider = new Slider();
            slider.Minimum = 0;
            slider.Maximum = 255;
            slider.TickFrequency = 1;
            slider.SmallChange = 1;
            slider.LargeChange = 16;
            slider.IsSnapToTickEnabled = true;
            slider.Margin = new Thickness(0, 2, 0, 2);
            slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slider_ValueChanged);
            Grid.SetRow(slider, row);
            Grid.SetColumn(slider, 1);
            grid.Children.Add(slider);

            return slider;
        }

        // move sliders and swatch to the current colour
        private void ShowColor()
        {
            bUpdating = true;
            try
            {
                Color c = currentColor.Color;
                sliderRed.Value = c.R;
                sliderGreen.Value = c.G;
                sliderBlue.Value = c.B;
                swatch.Background = currentColor;
            }
            finally
            {
                bUpdating = false;
            }
        }

        // the user moved a slider
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdating)
            {
                return;
            }

            // keep the alpha of the current colour
            Color c = Color.FromArgb(currentColor.Color.A,
                (byte)Math.Round(sliderRed.Value),
                (byte)Math.Round(sliderGreen.Value),
                (byte)Math.Round(sliderBlue.Value));

            currentColor = new SolidColorBrush(c);
            swatch.Background = currentColor;

            EventHandler handler = ColorChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
