// Stand-in for Xamarin.Forms.Color: an RGBA value with the named colours and conversions the app uses.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
        }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);

        /// <summary>
        /// Digits are read as ARGB, so "#ABC" expands to "AABBCC" and is opaque; here no digits or
        /// a non-hex digit throws and 5 or 7 digits still parse, where Xamarin.Forms returns
        /// Color.Default for those lengths.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = "";
                foreach (var c in hex) expanded += new string(c, 2);
                hex = expanded;
            }
            uint value = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
                value = 0xff000000 | value;
            return FromRgba((int)((value >> 16) & 0xff), (int)((value >> 8) & 0xff), (int)(value & 0xff), (int)(value >> 24));
        }

        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);

        public string ToHex() => $"#{(int)Math.Round(A * 255):X2}{(int)Math.Round(R * 255):X2}{(int)Math.Round(G * 255):X2}{(int)Math.Round(B * 255):X2}";

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color DarkGray = FromRgb(169, 169, 169);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Yellow = FromRgb(255, 255, 0);
        public static readonly Color Orange = FromRgb(255, 165, 0);

        public static implicit operator System.Drawing.Color(Color color) =>
            System.Drawing.Color.FromArgb((int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));

        public static implicit operator Color(System.Drawing.Color color) => FromRgba(color.R, color.G, color.B, color.A);

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// Xamarin.Forms lists the components by name here; this stub returns the hex form.
        /// </summary>
        public override string ToString() => ToHex();
    }
}
