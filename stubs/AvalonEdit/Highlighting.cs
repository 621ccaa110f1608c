// Stand-in for ICSharpCode.AvalonEdit.Highlighting and .Highlighting.Xshd (not available here): regex rules and spans read from an XSHD definition.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public abstract class HighlightingBrush
    {
        public abstract Brush GetBrush(ITextRunConstructionContext context);
    }

    public sealed class SimpleHighlightingBrush : HighlightingBrush
    {
        readonly SolidColorBrush m_brush;

        public SimpleHighlightingBrush(Color color)
        {
            m_brush = new SolidColorBrush(color);
            m_brush.Freeze();
        }

        public override Brush GetBrush(ITextRunConstructionContext context)
        {
            return m_brush;
        }
    }

    public class HighlightingColor
    {
        public string Name { get; set; }
        public HighlightingBrush Foreground { get; set; }
        public HighlightingBrush Background { get; set; }
        public FontWeight? FontWeight { get; set; }
        public FontStyle? FontStyle { get; set; }
    }

    public class HighlightingRule
    {
        public Regex Regex { get; set; }
        public HighlightingColor Color { get; set; }
    }

    /// <summary>Colours the text from a match of StartExpression to the next match of EndExpression (or the line's end).</summary>
    public class HighlightingSpan
    {
        public Regex StartExpression { get; set; }
        public Regex EndExpression { get; set; }
        public HighlightingColor SpanColor { get; set; }
    }

    public class HighlightingRuleSet
    {
        public string Name { get; set; }
        public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
        public IList<HighlightingSpan> Spans { get; } = new List<HighlightingSpan>();
    }

    public interface IHighlightingDefinition
    {
        string Name { get; }
        HighlightingRuleSet MainRuleSet { get; }
        HighlightingColor GetNamedColor(string name);
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        /// <summary>
        /// The manager starts empty here, whereas AvalonEdit's HighlightingManager.Instance already
        /// holds its built-in definitions, such as C# and XML.
        /// </summary>
        readonly Dictionary<string, IHighlightingDefinition> m_definitions = new Dictionary<string, IHighlightingDefinition>(StringComparer.OrdinalIgnoreCase);

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public void RegisterHighlighting(IHighlightingDefinition definition)
        {
            m_definitions[definition.Name] = definition;
        }

        public IHighlightingDefinition GetDefinition(string name)
        {
            return name != null && m_definitions.TryGetValue(name, out var definition) ? definition : null;
        }
    }

    /// <summary>Where the rules and spans match in one line of text, with the colour each match takes (later rules win).</summary>
    internal static class Highlighter
    {
        internal static IEnumerable<Tuple<HighlightingColor, int, int>> Matches(IHighlightingDefinition definition, string line)
        {
            if (definition == null) yield break;
            var ruleSet = definition.MainRuleSet;
            foreach (var span in ruleSet.Spans)
                for (int position = 0; position < line.Length; )
                {
                    var start = span.StartExpression.Match(line, position);
                    if (!start.Success) break;
                    var end = span.EndExpression?.Match(line, start.Index + start.Length);
                    // A span with no end on this line stops at the line's end here. AvalonEdit
                    // carries an open span on to the following lines until its end matches.
                    int stop = end != null && end.Success ? end.Index + end.Length : line.Length;
                    yield return Tuple.Create(span.SpanColor, start.Index, stop - start.Index);
                    position = Math.Max(stop, start.Index + 1);
                }
            // Rules run over the whole line, including inside spans, whereas in AvalonEdit a
            // span's text follows only the span's own rule set.
            foreach (var rule in ruleSet.Rules.ToList())
                if (rule.Regex != null && rule.Color != null)
                    foreach (Match match in rule.Regex.Matches(line))
                        if (match.Length > 0) yield return Tuple.Create(rule.Color, match.Index, match.Length);
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    /// <summary>
    /// Reads an XSHD syntax definition: Color elements (name, foreground, background, fontWeight, fontStyle),
    /// the main RuleSet (the one without a name) with Keywords/Word, Rule (a regex) and Span (begin, end,
    /// as attributes or child elements), and Import ruleSet="Definition" through the resolver.
    /// </summary>
    public static class HighlightingLoader
    {
        sealed class Definition : IHighlightingDefinition
        {
            public string Name { get; set; }
            public HighlightingRuleSet MainRuleSet { get; } = new HighlightingRuleSet();
            public Dictionary<string, HighlightingColor> Colors { get; } = new Dictionary<string, HighlightingColor>(StringComparer.OrdinalIgnoreCase);

            public HighlightingColor GetNamedColor(string name)
            {
                return name != null && Colors.TryGetValue(name, out var color) ? color : null;
            }
        }

        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var root = XDocument.Load(reader).Root;
            var definition = new Definition { Name = (string)root.Attribute("name") };
            foreach (var element in root.Elements().Where(e => e.Name.LocalName == "Color"))
            {
                var color = ReadColor(element, definition);
                definition.Colors[color.Name ?? ""] = color;
            }
            var main = root.Elements().FirstOrDefault(e => e.Name.LocalName == "RuleSet" && e.Attribute("name") == null)
                       ?? root.Elements().FirstOrDefault(e => e.Name.LocalName == "RuleSet");
            if (main == null) return definition;
            var options = string.Equals((string)main.Attribute("ignoreCase"), "true", StringComparison.OrdinalIgnoreCase) ? RegexOptions.IgnoreCase : RegexOptions.None;
            foreach (var element in main.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "Keywords":
                        var words = element.Elements().Where(w => w.Name.LocalName == "Word").Select(w => Regex.Escape(w.Value.Trim())).ToList();
                        if (words.Count > 0) definition.MainRuleSet.Rules.Add(new HighlightingRule { Color = ReadColor(element, definition), Regex = new Regex(@"\b(?>" + string.Join("|", words) + @")\b", options) });
                        break;
                    case "Rule":
                        definition.MainRuleSet.Rules.Add(new HighlightingRule { Color = ReadColor(element, definition), Regex = new Regex(element.Value.Trim(), options) });
                        break;
                    case "Span":
                        // Only begin, end and color are read. A Span's multiline attribute and
                        // nested RuleSet, which AvalonEdit uses, are ignored.
                        string begin = (string)element.Attribute("begin") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "Begin")?.Value;
                        string end = (string)element.Attribute("end") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "End")?.Value;
                        if (begin != null) definition.MainRuleSet.Spans.Add(new HighlightingSpan { SpanColor = ReadColor(element, definition), StartExpression = new Regex(begin, options), EndExpression = end == null ? null : new Regex(end, options) });
                        break;
                    case "Import":
                        // Only a definition's main rule set can be imported. "Name/" works, but
                        // "Name/RuleSet", which AvalonEdit resolves to that named rule set, is
                        // looked up as one whole name and fails.
                        var imported = resolver?.GetDefinition(((string)element.Attribute("ruleSet") ?? "").TrimEnd('/'));
                        // Unknown imports and colours throw XmlException here, while AvalonEdit
                        // reports them with HighlightingDefinitionInvalidException.
                        if (imported == null) throw new XmlException("Unknown imported definition: " + (string)element.Attribute("ruleSet"));
                        foreach (var rule in imported.MainRuleSet.Rules) definition.MainRuleSet.Rules.Add(rule);
                        foreach (var span in imported.MainRuleSet.Spans) definition.MainRuleSet.Spans.Add(span);
                        break;
                }
            }
            return definition;
        }

        /// <summary>A named colour when the element refers to one with color="…", else the colour its own attributes give.</summary>
        static HighlightingColor ReadColor(XElement element, Definition definition)
        {
            string reference = (string)element.Attribute("color");
            if (reference != null && element.Name.LocalName != "Color")
                return definition.GetNamedColor(reference) ?? throw new XmlException("Unknown color: " + reference);
            var color = new HighlightingColor { Name = (string)element.Attribute("name") };
            if (element.Attribute("foreground") != null) color.Foreground = new SimpleHighlightingBrush((Color)ColorConverter.ConvertFromString((string)element.Attribute("foreground")));
            if (element.Attribute("background") != null) color.Background = new SimpleHighlightingBrush((Color)ColorConverter.ConvertFromString((string)element.Attribute("background")));
            if (element.Attribute("fontWeight") != null) color.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString((string)element.Attribute("fontWeight"));
            if (element.Attribute("fontStyle") != null) color.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString((string)element.Attribute("fontStyle"));
            return color;
        }
    }
}
