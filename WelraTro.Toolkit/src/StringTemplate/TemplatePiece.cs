/*
 * Parses one delimited expression into segments, each a member name with optional call arguments,
 * which ComplexToken walks in order; the first segment names the token.
 */
using System.Text.RegularExpressions;

namespace WelraTro.Toolkit.StringTemplate
{
    internal abstract class TemplatePiece
    {
        protected TemplatePiece(string template)
        {
            Template = template;
        }
        public abstract string Token { get; }
        public string Template { get; }

        public override string ToString()
        {
            return Template;
        }
    }

    internal struct Segment
    {
        public string Name;
        public string[] Arguments;

        /// <summary>
        /// Arguments null marks a plain member, while an empty array marks a call with no
        /// arguments, such as Now().
        /// </summary>
        public bool IsMethodCall => Arguments != null;

        public override string ToString()
        {
            return IsMethodCall ? $"{Name}({StringUtils.ToString(Arguments, ", ")})" : Name;
        }
    }

    internal sealed class ComplexPiece : TemplatePiece //matches identifier.member.member.(method("params"))
    {
        /// <summary>
        /// Each segment is Name(args) without nested parentheses, or a run without dots.
        /// user.Fmt(a.b, c).Length gives user, Fmt with its argument text split at each comma, and
        /// Length; dots inside the arguments stay.
        /// </summary>
        private const string SegmentPattern = @"(?<Name>[^\.]+)\((?<Args>[^()]*)\)|(?<Name>[^\.]+)";
        private static readonly Regex SegmentRegex = new Regex(SegmentPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);

        public ComplexPiece(string template): base(template)
        {
            MatchCollection matches = SegmentRegex.Matches(template);

            int i = 0;
            Segments = new Segment[matches.Count];
            foreach (Match match in matches)
            {
                string name = match.Groups["Name"].Value;
                // Assigning through the array index updates the stored struct, whereas a copy in a
                // local would drop the change.
                Segments[i].Name = name.Trim();

                Group group = match.Groups["Args"];
                if (group.Success)
                {
                    string args = group.Value;
                    Segments[i].Arguments = string.IsNullOrEmpty(args) ? new string[0] : args.Split(',').TrimWhitespace();
                }

                i++;
            }
        }
        
        public override string Token => Segments[0].Name;
        public Segment[] Segments { get; }
    }
}
