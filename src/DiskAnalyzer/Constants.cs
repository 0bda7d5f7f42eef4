/*
 * Holds app-wide limits and the app name, six frozen gray brushes, and a 360-entry color wheel
 * built from HSV values. FromOffset maps a fraction onto that wheel.
 */
using System;
using System.Windows.Media;

namespace DiskAnalyzer;

public static class Constants
{
    public const int MaxDegrees = 360;
    public const double MinDegreeToDisplay = 1.4;
    public const int MaxRows = 15;
    public const string AppName = "DiskAnalyzer";

    public static class Colors
    {
        public static readonly Brush ExtraExtraDark = new SolidColorBrush(Color.FromRgb(45, 56, 60));
        public static readonly Brush ExtraDarkGray = new SolidColorBrush(Color.FromRgb(91, 102, 106));
        public static readonly Brush DarkGray = new SolidColorBrush(Color.FromRgb(154, 162, 165));
        public static readonly Brush Gray = new SolidColorBrush(Color.FromRgb(176, 181, 185));
        public static readonly Brush LightGray = new SolidColorBrush(Color.FromRgb(199, 203, 206));
        public static readonly Brush ExtraLightGray = new SolidColorBrush(Color.FromRgb(223, 227, 230));

        /// <summary>
        /// Freezing makes each brush immutable, which lets WPF share it and use it from any thread.
        /// </summary>
        static Colors()
        {
            ExtraExtraDark.Freeze();
            ExtraDarkGray.Freeze();
            DarkGray.Freeze();
            Gray.Freeze();
            LightGray.Freeze();
            ExtraLightGray.Freeze();
        }

        /// <summary>
        /// Offset 0.5 gives index 180; offset 1.0 gives 360 % 360 = 0 and wraps to the first color.
        /// </summary>
        public static Brush FromOffset(double offset)
        {
            return ColorWheel[((int)(offset * MaxDegrees)) % ColorWheel.Length];
        }

        private static readonly Brush[] ColorWheel = MakeColors();
        private static Brush[] MakeColors()
        {
            Brush[] colors = new Brush[MaxDegrees];
            int hue = 130;
            int saturation = 60;
            int value = 100;
            // With 360 entries, step is 1, so entry i gets hue (130 + i) % 360, wrapping back to 0
            // after 359.
            int step = MaxDegrees / colors.Length;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = new SolidColorBrush(FromHsv(hue, saturation, value));
                colors[i].Freeze();
                hue = (hue + step) % MaxDegrees;
            }

            return colors;
        }

        /// <summary>
        /// h is in degrees, s and v are in percent; c is the 60-degree sector, x the largest
        /// channel share, m the middle one and y the base added to all three. For h=130, s=60,
        /// v=100: c≈2.17, x=0.6, m=0.1, y=0.4, which takes the c&lt;=3 branch and yields RGB (102,
        /// 255, 128).
        /// </summary>
        public static Color FromHsv(int h, int s, int v)
        {
            var c = (h / 60.0);
            var x = v / 100.0 * (s / 100.0);
            var m = x * (1 - Math.Abs(c % 2 - 1));
            var y = v / 100.0 - x;

            double r, g, b;
            if (c <= 1)
            {
                r = x + y;
                g = m + y;
                b = 0 + y;
            }
            else if (c <= 2)
            {
                r = m + y;
                g = x + y;
                b = 0 + y;
            }
            else if (c <= 3)
            {
                r = 0 + y;
                g = x + y;
                b = m + y;
            }
            else if (c <= 4)
            {
                r = 0 + y;
                g = m + y;
                b = x + y;
            }
            else if (c <= 5)
            {
                r = m + y;
                g = 0 + y;
                b = x + y;
            }
            else
            {
                r = x + y;
                g = 0 + y;
                b = m + y;
            }

            return Color.FromRgb((byte)Math.Round(r * 255), (byte)Math.Round(g * 255), (byte)Math.Round(b * 255));
        }
    }
}
