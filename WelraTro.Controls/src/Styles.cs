/*
 * Defines a five-color gradient value and a static palette of fixed colors and gradient sets.
 * Every palette property builds a new value on each read, so callers cannot change the shared
 * palette.
 */
using System.Drawing;

namespace WelraTro.Controls
{
    /// <summary>
    /// Four gradient colors plus a border color, held in public fields and copied by value.
    /// </summary>
    public struct GradientSet
    {
        public Color Color1;
        public Color Color2;
        public Color Color3;
        public Color Color4;
        public Color BorderColor;

        /// <summary>
        /// Uses the third color as the border, so HoverGradient gets a border of (255, 214, 56) and
        /// SelectedGradient one of (255, 170, 58).
        /// </summary>
        public GradientSet(Color color1, Color color2, Color color3, Color color4)
            : this(color1, color2, color3, color4, color3)
        {
        }

        public GradientSet(Color color1, Color color2, Color color3, Color color4, Color borderColor)
        {
            Color1 = color1;
            Color2 = color2;
            Color3 = color3;
            Color4 = color4;
            BorderColor = borderColor;
        }
    }

    public static class Styles
    {
        /// <summary>
        /// FromArgb with three components gives a fully opaque color.
        /// </summary>
        public static Color WelraTroColor
        {
            get { return Color.FromArgb(0, 175, 239); }
        }

        public static Color OfficeBlue
        {
            get { return Color.FromArgb(213, 228, 242); }
        }

        public static Color ButtonTextColor
        {
            get { return Color.FromArgb(0, 21, 110); }
        }

        public static Color BorderColor
        {
            get { return Color.FromArgb(127, 157, 185); }
        }

        public static Color DisabledBorderColor
        {
            get { return Color.FromArgb(201, 199, 186); }
        }

        public static Color ButtonBorderColor
        {
            get { return Color.FromArgb(28, 81, 128); }
        }

        public static Color DisabledButtonBorderColor
        {
            get { return Color.FromArgb(202, 200, 187); }
        }

        public static Color DisabledBackColor
        {
            get { return Color.FromArgb(236, 233, 216); }
        }

        public static Color DisabledForeColor
        {
            get { return Color.FromArgb(161, 161, 146); }
        }

        public static GradientSet HoverGradient
        {
            get
            {
                return new GradientSet(
                    Color.FromArgb(255, 253, 235),
                    Color.FromArgb(255, 235, 152),
                    Color.FromArgb(255, 214, 56),
                    Color.FromArgb(255, 232, 167));
            }
        }

        public static GradientSet SelectedGradient
        {
            get
            {
                return new GradientSet(
                    Color.FromArgb(251, 212, 165),
                    Color.FromArgb(252, 187, 105),
                    Color.FromArgb(255, 170, 58),
                    Color.FromArgb(255, 240, 173));
            }
        }

        /// <summary>
        /// Shares its first two colors with SelectedGradient but differs in the third and fourth,
        /// and uses the five-argument constructor to set the border (185, 215, 252) instead of
        /// repeating the third color.
        /// </summary>
        public static GradientSet BlueGradient
        {
            get
            {
                return new GradientSet(
                    Color.FromArgb(251, 212, 165),
                    Color.FromArgb(252, 187, 105),
                    Color.FromArgb(237, 245, 255),
                    Color.FromArgb(255, 240, 173),
                    Color.FromArgb(185, 215, 252));
            }
        }
    }
}
