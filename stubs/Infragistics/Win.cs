// Stand-in for Infragistics.Win core types (not available here): appearances, fonts, enums, draw filters, value lists.
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum HAlign { Default, Left, Center, Right }
    public enum VAlign { Default, Top, Middle, Bottom }
    public enum TextTrimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum AlphaBlendMode { Default, Disabled, Standard, Optimized }
    public enum UIElementBorderStyle { Default, None, Solid, Dotted, Dashed, Inset, Raised, Etched, Rounded1, Rounded4 }
    public enum UIElementButtonStyle { Default, Button, Button3D, Flat, Borderless, VisualStudio2005Button, Office2007RibbonButton, WindowsVistaButton, WindowsVistaToolbarButton, RoundedFlatButton }

    [Flags]
    public enum DrawPhase { None = 0, BeforeDrawElement = 1, BeforeDrawBackColor = 2, BeforeDrawImage = 4, BeforeDrawForeground = 8, BeforeDrawBorders = 16, BeforeDrawFocus = 32, AfterDrawElement = 64 }

    public struct UIElementDrawParams
    {
        public UIElementDrawParams(Graphics graphics, Rectangle elementRect)
        {
            Graphics = graphics;
            ElementRect = elementRect;
        }

        public Graphics Graphics { get; }
        public Rectangle ElementRect { get; }
    }

    public interface IUIElementDrawFilter
    {
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
    }

    public class FontData
    {
        string m_name;
        float m_sizeInPoints;
        DefaultableBoolean m_bold, m_italic, m_underline, m_strikeout;
        internal event EventHandler Changed;

        public string Name { get { return m_name; } set { m_name = value; OnChanged(); } }
        public float SizeInPoints { get { return m_sizeInPoints; } set { m_sizeInPoints = value; OnChanged(); } }
        public DefaultableBoolean Bold { get { return m_bold; } set { m_bold = value; OnChanged(); } }
        public DefaultableBoolean Italic { get { return m_italic; } set { m_italic = value; OnChanged(); } }
        public DefaultableBoolean Underline { get { return m_underline; } set { m_underline = value; OnChanged(); } }
        public DefaultableBoolean Strikeout { get { return m_strikeout; } set { m_strikeout = value; OnChanged(); } }

        void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The font this data makes of a base font, or null when nothing is set.</summary>
        public Font ToFont(Font baseFont)
        {
            if (string.IsNullOrEmpty(m_name) && m_sizeInPoints <= 0 && m_bold == 0 && m_italic == 0 && m_underline == 0 && m_strikeout == 0) return null;
            var style = Pick(m_bold, FontStyle.Bold, baseFont) | Pick(m_italic, FontStyle.Italic, baseFont) | Pick(m_underline, FontStyle.Underline, baseFont) | Pick(m_strikeout, FontStyle.Strikeout, baseFont);
            return new Font(string.IsNullOrEmpty(m_name) ? baseFont.FontFamily.Name : m_name, m_sizeInPoints > 0 ? m_sizeInPoints : baseFont.SizeInPoints, style);
        }

        static FontStyle Pick(DefaultableBoolean value, FontStyle flag, Font baseFont)
        {
            return value == DefaultableBoolean.True || (value == DefaultableBoolean.Default && (baseFont.Style & flag) != 0) ? flag : FontStyle.Regular;
        }
    }

    public class Appearance
    {
        Color m_backColor, m_foreColor, m_borderColor;
        object m_image;
        HAlign m_imageHAlign, m_textHAlign;
        VAlign m_imageVAlign, m_textVAlign;
        TextTrimming m_textTrimming;
        AlphaBlendMode m_alphaBlendMode;

        public Appearance()
        {
            FontData = new FontData();
            FontData.Changed += (s, e) => OnChanged();
        }

        public event EventHandler Changed;

        public Color BackColor { get { return m_backColor; } set { m_backColor = value; OnChanged(); } }
        public Color ForeColor { get { return m_foreColor; } set { m_foreColor = value; OnChanged(); } }
        public Color BorderColor { get { return m_borderColor; } set { m_borderColor = value; OnChanged(); } }
        public object Image { get { return m_image; } set { m_image = value; OnChanged(); } }
        public HAlign ImageHAlign { get { return m_imageHAlign; } set { m_imageHAlign = value; OnChanged(); } }
        public VAlign ImageVAlign { get { return m_imageVAlign; } set { m_imageVAlign = value; OnChanged(); } }
        public HAlign TextHAlign { get { return m_textHAlign; } set { m_textHAlign = value; OnChanged(); } }
        public VAlign TextVAlign { get { return m_textVAlign; } set { m_textVAlign = value; OnChanged(); } }
        public TextTrimming TextTrimming { get { return m_textTrimming; } set { m_textTrimming = value; OnChanged(); } }
        public AlphaBlendMode AlphaBlendMode { get { return m_alphaBlendMode; } set { m_alphaBlendMode = value; OnChanged(); } }
        public FontData FontData { get; }
        public string ForceApplyResources { get; set; }

        public string TextVAlignAsString
        {
            get { return m_textVAlign.ToString(); }
            set { TextVAlign = (VAlign)Enum.Parse(typeof(VAlign), value, true); }
        }

        void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal Image GetImage()
        {
            return m_image is Icon icon ? icon.ToBitmap() : m_image as Image;
        }

        /// <summary>Sets on the control the colours and font this appearance gives.</summary>
        internal void ApplyTo(Control control)
        {
            if (!m_backColor.IsEmpty) control.BackColor = m_backColor;
            if (!m_foreColor.IsEmpty) control.ForeColor = m_foreColor;
            var font = FontData.ToFont(control.Font);
            if (font != null) control.Font = font;
        }

        internal static ContentAlignment Align(HAlign h, VAlign v, ContentAlignment fallback)
        {
            int col = h == HAlign.Left ? 0 : h == HAlign.Center ? 1 : h == HAlign.Right ? 2 : ColumnOf(fallback);
            int row = v == VAlign.Top ? 0 : v == VAlign.Middle ? 1 : v == VAlign.Bottom ? 2 : RowOf(fallback);
            return (ContentAlignment)(1 << (row * 4 + col));
        }

        static int ColumnOf(ContentAlignment a)
        {
            int bit = (int)Math.Log((int)a, 2);
            return bit % 4;
        }

        static int RowOf(ContentAlignment a)
        {
            int bit = (int)Math.Log((int)a, 2);
            return bit / 4;
        }

        internal StringFormat GetStringFormat()
        {
            var format = new StringFormat { LineAlignment = StringAlignment.Center };
            format.Alignment = m_textHAlign == HAlign.Center ? StringAlignment.Center : m_textHAlign == HAlign.Right ? StringAlignment.Far : StringAlignment.Near;
            if (m_textVAlign == VAlign.Top) format.LineAlignment = StringAlignment.Near;
            else if (m_textVAlign == VAlign.Bottom) format.LineAlignment = StringAlignment.Far;
            format.Trimming = ToStringTrimming(m_textTrimming);
            return format;
        }

        internal static StringTrimming ToStringTrimming(TextTrimming trimming)
        {
            switch (trimming)
            {
                case TextTrimming.None: return StringTrimming.None;
                case TextTrimming.Character: return StringTrimming.Character;
                case TextTrimming.Word: return StringTrimming.Word;
                case TextTrimming.EllipsisWord: return StringTrimming.EllipsisWord;
                case TextTrimming.EllipsisPath: return StringTrimming.EllipsisPath;
                default: return StringTrimming.EllipsisCharacter;
            }
        }
    }

    internal static class DrawFilters
    {
        /// <summary>True when the filter takes over (and so suppresses) the given phase.</summary>
        internal static bool Handles(IUIElementDrawFilter filter, DrawPhase phase, Graphics graphics, Rectangle rect)
        {
            if (filter == null) return false;
            var drawParams = new UIElementDrawParams(graphics, rect);
            return (filter.GetPhasesToFilter(ref drawParams) & phase) != 0 && filter.DrawElement(phase, ref drawParams);
        }
    }

    public class ValueListItem
    {
        public ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            DisplayText = displayText;
        }

        public object DataValue { get; }
        public string DisplayText { get; }
    }

    public class ValueListItemsCollection : System.Collections.ObjectModel.Collection<ValueListItem>
    {
        public ValueListItem Add(object dataValue, string displayText)
        {
            var item = new ValueListItem(dataValue, displayText);
            Add(item);
            return item;
        }
    }

    public class ValueList : KeyedSubObjectBase
    {
        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
    }

    public class ValueListsCollection : KeyedSubObjectsCollectionBase<ValueList>
    {
        public ValueList Add()
        {
            return Add(new ValueList());
        }

        public ValueList Add(string key)
        {
            return Add(new ValueList { Key = key });
        }
    }
}
