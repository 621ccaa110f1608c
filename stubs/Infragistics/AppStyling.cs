// Stand-in for Infragistics.Win.AppStyling (not available here): a colour scheme and style roles read from a plain style file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Infragistics.Win.AppStyling
{
    /// <summary>
    /// Style files are plain text: one "Role.Property = value" per line (BackColor, ForeColor, BorderColor
    /// take a colour name or #RRGGBB); blank lines and lines starting with '#' are skipped. Roles used:
    /// GroupBoxHeader, ExplorerBarGroupHeader, ExplorerBarSelectedGroupHeader, Tab, SelectedTab.
    /// </summary>
    public static class StyleManager
    {
        static readonly Dictionary<string, Appearance> s_roles = new Dictionary<string, Appearance>(StringComparer.OrdinalIgnoreCase);
        static Enum s_scheme;

        public static Enum Office2007ColorScheme
        {
            get { return s_scheme; }
            set { s_scheme = value; Refresh(); }
        }

        public static void Load(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            s_roles.Clear();
            var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int equals = line.IndexOf('='), dot = line.IndexOf('.');
                if (line.Length == 0 || line[0] == '#' || equals < 0 || dot < 0 || dot > equals) continue;
                string role = line.Substring(0, dot).Trim(), property = line.Substring(dot + 1, equals - dot - 1).Trim();
                var color = ColorTranslator.FromHtml(line.Substring(equals + 1).Trim());
                if (!s_roles.TryGetValue(role, out var appearance)) s_roles[role] = appearance = new Appearance();
                if (property.Equals("BackColor", StringComparison.OrdinalIgnoreCase)) appearance.BackColor = color;
                else if (property.Equals("ForeColor", StringComparison.OrdinalIgnoreCase)) appearance.ForeColor = color;
                else if (property.Equals("BorderColor", StringComparison.OrdinalIgnoreCase)) appearance.BorderColor = color;
                else throw new InvalidDataException("Unknown style property: " + property);
            }
            Refresh();
        }

        /// <summary>The background of a role: the loaded style's, else the colour scheme's (Blue unless Silver or Black; selected roles amber).</summary>
        internal static Color GetBackColor(string role)
        {
            if (s_roles.TryGetValue(role, out var appearance) && !appearance.BackColor.IsEmpty) return appearance.BackColor;
            string scheme = s_scheme?.ToString();
            if (role.IndexOf("Selected", StringComparison.OrdinalIgnoreCase) >= 0) return Color.FromArgb(255, 226, 160);
            return scheme == "Silver" ? Color.FromArgb(221, 224, 229) : scheme == "Black" ? Color.FromArgb(190, 190, 190) : Color.FromArgb(214, 228, 245);
        }

        internal static Color GetForeColor(string role, Color fallback)
        {
            return s_roles.TryGetValue(role, out var appearance) && !appearance.ForeColor.IsEmpty ? appearance.ForeColor : fallback;
        }

        internal static Color GetBorderColor(string role)
        {
            return s_roles.TryGetValue(role, out var appearance) && !appearance.BorderColor.IsEmpty ? appearance.BorderColor : ControlPaint.Dark(GetBackColor(role));
        }

        static void Refresh()
        {
            foreach (Form form in Application.OpenForms) form.Invalidate(true);
        }
    }
}
