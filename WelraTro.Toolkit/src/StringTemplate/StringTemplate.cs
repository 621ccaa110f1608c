/*
 * Renders text with delimited expressions such as {user.Name} by splitting it into literals and
 * ComplexPiece expressions, each evaluated by the token named by its first segment or a default
 * token. Results are cached per expression text within a render and, when recursion is on,
 * re-parsed if they contain the start delimiter. GetValue returns a single expression's object
 * instead of text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace WelraTro.Toolkit.StringTemplate
{
    public class StringTemplate : IStringReplacer
    {
        #region TypeCache

        /// <summary>
        /// Process-wide reflection cache keyed by Type; each type's member and default-member
        /// arrays are computed on first use and then reused by every template.
        /// </summary>
        internal sealed class TypeCache
        {
            public static TypeCache Instance { get; } = new TypeCache();

            [DebuggerDisplay("{DebuggerDisplay, nq}")]
            private sealed class TypeInfo
            {
                private readonly Type _type;
                private MemberInfo[] _members;
                private MemberInfo[] _defaultMembers;

                internal TypeInfo(Type type)
                {
                    _type = type;
                }

                public MemberInfo[] Members
                {
                    get
                    {
                        if (_members == null)
                        {
                            _members = _type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.GetField);
                            _members = FilterMembers(_members).ToArray();
                        }

                        return _members;
                    }
                }

                /// <summary>
                /// Drops members declared on object, special-name methods such as property
                /// accessors and operators, and members marked IgnoreToken; a ToString override
                /// declared on the type itself is kept.
                /// </summary>
                private static IEnumerable<MemberInfo> FilterMembers(MemberInfo[] members)
                {
                    return from info in members
                        where
                            info.DeclaringType != typeof(object) &&
                            !((info as MethodInfo) != null && ((MethodInfo) info).IsSpecialName) &&
                            info.GetCustomAttributes(typeof (IgnoreTokenAttribute), false).Length == 0
                        select info;
                }

                public MemberInfo[] DefaultMembers
                {
                    get
                    {
                        if (_defaultMembers == null)
                        {
                            // GetDefaultMembers returns members named by DefaultMemberAttribute,
                            // which is Item for a C# indexer; these are not filtered for
                            // IgnoreToken.
                            _defaultMembers = _type.GetDefaultMembers();
                        }

                        return _defaultMembers;
                    }
                }
            }

            private readonly ConcurrentDictionary<Type, TypeInfo> _table = new ConcurrentDictionary<Type, TypeInfo>();

            private TypeCache()
            {
            }

            public IEnumerable<MemberInfo> FindMethod(Type type, string name)
            {
                return from info in GetInfo(type).Members
                    where info.MemberType == MemberTypes.Method && info.Name == name
                    select info;
            }

            public IEnumerable<MemberInfo> FindMembers(Type type, string name)
            {
                return from info in GetInfo(type).Members
                    where (info.MemberType == MemberTypes.Property || info.MemberType == MemberTypes.Field) && info.Name == name
                    select info;
            }

            public MemberInfo[] GetDefaultMembers(Type type)
            {
                return GetInfo(type).DefaultMembers;
            }

            private TypeInfo GetInfo(Type type)
            {
                // GetOrAdd builds a TypeInfo on every call but stores only the first per type; it
                // only holds the type until its arrays are filled.
                return _table.GetOrAdd(type, new TypeInfo(type));
            }
        }

        #endregion

        #region Various Regex

        private static readonly Regex DefaultRegex = new Regex(Pattern,
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline |
            RegexOptions.CultureInvariant);
        #endregion

        private readonly bool _isRecursive;
        /// <summary>
        /// Matches an opening delimiter not preceded by a backslash and trims whitespace around the
        /// token. It captures lazily up to the first closing delimiter, so "{ name }" yields name
        /// and braces cannot nest.
        /// </summary>
        private const string Pattern = @"(?<!\\)\{[\s]*(?<TOKEN>.+?)[\s]*\}";

        private string _template;
        private Regex _regex;
        private TemplatePieceCollection _pieces;
        private readonly char[] _delimiters = new char[2];
        private TemplateToken _defaultToken;

        public static Stopwatch GlobalTiming = new Stopwatch();

        public string TokenName { get; set; } = typeof(StringTemplate).Name;

        /// <summary>
        /// Maps an extended type to its extender. ComplexToken reads it after each path step,
        /// AddToken reads it when choosing a token kind, and GetValue reads it when unwrapping.
        /// </summary>
        internal TypeExtenderCollection TypeExtenders { get; } = new TypeExtenderCollection();
        internal TemplateTokenCollection Tokens { get; } = new TemplateTokenCollection();

        /// <summary>
        /// The chained constructor forces recursion on, so the caller's flag is written afterwards.
        /// </summary>
        public StringTemplate(IStringReplacer replacer = null, bool isRecursive = true) : this(null, replacer, true)
        {
            _isRecursive = isRecursive;
        }

        public StringTemplate(string template, IStringReplacer replacer = null, bool isRecursive = true) : this(template, '{', '}', true)
        {
            _isRecursive = isRecursive;

            if (replacer != null)
            {
                // As the default token, the replacer receives every expression whose first segment
                // names no registered token.
                AddToken(replacer, true);
            }
        }

        public StringTemplate(string template, char startDelimiter, char endDelimiter, bool isRecursive = true)
        {
            _template = template;
            _isRecursive = isRecursive;

            // Delimiters are stored before the regex is built, because DelimiterStart and
            // DelimiterEnd read this array.
            _delimiters[0] = startDelimiter;
            _delimiters[1] = endDelimiter;

            if (startDelimiter == '{' && endDelimiter == '}')
            {
                _regex = DefaultRegex;
            }
            else
            {
                // Backslash-escapes each custom delimiter in place of the braces, so '<' and '>'
                // give (?<!\\)\<[\s]*(?<TOKEN>.+?)[\s]*\>.
                var pattern = Pattern.Replace(@"\{", @"\" + DelimiterStart).Replace(@"\}", @"\" + DelimiterEnd);
                _regex = new Regex(pattern,
                    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            }

            if (!string.IsNullOrEmpty(template))
            {
                ParseTemplate();
            }
        }

        /// <summary>
        /// Copies text, delimiters, extenders and token values; recursion, Preprocessor, TokenName
        /// and the default-token choice take constructor defaults. Returns null for a replacer that
        /// is not a StringTemplate.
        /// </summary>
        public static StringTemplate Clone(IStringReplacer replacer)
        {
            if ((replacer as StringTemplate) is StringTemplate st)
            {
                var clone = new StringTemplate(st._template, st._delimiters[0], st._delimiters[1]);

                foreach (var pair in st.TypeExtenders)
                {
                    clone.AddTypeExtender(pair.Key, pair.Value);
                }

                foreach (TemplateToken token in st.Tokens)
                {
                    // Re-adding by value after the extenders are copied, because AddToken checks
                    // extenders for primitives.
                    clone.AddToken(token.Name, token.Token);
                }

                return clone;
            }
            return null;
        }

        public char DelimiterStart
        {
            get { return _delimiters[0]; }
        }

        public char DelimiterEnd
        {
            get { return _delimiters[1]; }
        }

        public string Template
        {
            get { return _template; }
            set
            {
                _template = value;
                ParseTemplate();
            }
        }

        /// <summary>
        /// Translates raw expression text before it becomes a ComplexPiece; it only affects pieces
        /// parsed after it is set, such as when Template is assigned again.
        /// </summary>
        public ITemplatePreprocessor Preprocessor { get; set; }

        public void SetToken(string name, object value, bool isDefault = false)
        {
            if (Tokens.Contains(name)) RemoveToken(name);
            AddToken(name, value, isDefault);
        }

        public void AddToken(string name, object value)
        {
            AddToken(name, value, false);
        }

        public void AddToken(IStringReplacer replacer)
        {
            AddToken(replacer, false);
        }

        /// <summary>
        /// Registers the replacer under its TokenName.
        /// </summary>
        public void AddToken(IStringReplacer replacer, bool isDefault)
        {
            TemplateToken token = new StringReplacerToken(this, replacer.TokenName, replacer);

            if (isDefault) _defaultToken = token;

            Tokens.Add(token);
        }

        public void AddToken(string name, object value, bool isDefault)
        {
            if (value == null)
                throw new ArgumentException("Token can't be null");

            TemplateToken token;

            // Primitive values without an extender render as they are, while everything else
            // resolves member paths. The choice is fixed here, so an extender added later leaves
            // existing tokens unchanged.
            if (value.IsPrimitive() && !TypeExtenders.ContainsKey(value.GetType()))
                token = new PrimitiveToken(this, name, value);
            else
                token = new ComplexToken(this, name, value);

            if (isDefault) _defaultToken = token;

            Tokens.Add(token);
        }

        /// <summary>
        /// The extender also needs a public constructor taking the extended value, since
        /// ComplexToken creates it through Activator.CreateInstance.
        /// </summary>
        public void AddTypeExtender(Type typeToExtend, Type typeOfExtender)
        {
            if (!typeof(ITypeExtender).IsAssignableFrom(typeOfExtender))
            {
                throw new ArgumentException("Extender must implement ITypeExtender interface.");
            }

            TypeExtenders.Add(typeToExtend, typeOfExtender);
        }

        public void RemoveToken(string name)
        {
            Tokens.Remove(name);
        }

        public void RemoveTypeExtender(Type typeToExtend)
        {
            TypeExtenders.Remove(typeToExtend);
        }


        public string Replace(string template)
        {
            if (string.IsNullOrEmpty(template)) return string.Empty;

            TemplatePieceCollection pieces = CreatePieces(template);

            return ReplaceTemplate(pieces);
        }

        /// <summary>
        /// The function post-processes each evaluated value before the recursion check and caching.
        /// </summary>
        public string Replace(string template, Func<string, string> valuesParserFunc)
        {
            if (string.IsNullOrEmpty(template)) return string.Empty;

            TemplatePieceCollection pieces = CreatePieces(template);

            return ReplaceTemplate(pieces, valuesParserFunc);
        }

        /// <summary>
        /// Returns the object of one expression such as {user.Created} rather than text. The string
        /// is trimmed, and all leading and trailing delimiter characters are stripped before
        /// parsing.
        /// </summary>
        public object GetValue(string singleTemplate)
        {
            string trimmed = singleTemplate.Trim();
            if (trimmed[0] != DelimiterStart && trimmed[trimmed.Length - 1] != DelimiterEnd)
            {
                throw new ArgumentException("String is not a single template.");
            }

            TemplatePiece piece = new ComplexPiece(trimmed.Trim(_delimiters));
            return GetValue(piece);
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(_template)) return string.Empty;

            return ReplaceTemplate(_pieces);
        }

        /// <summary>
        /// Rebuilds a single expression in this template's delimiters, so user.Name becomes
        /// {user.Name}; tokens use it for nested evaluation.
        /// </summary>
        internal string CreateTemplate(string value)
        {
            return DelimiterStart + value + DelimiterEnd;
        }

        private void ParseTemplate()
        {
            _pieces = CreatePieces(_template);
        }

        /// <summary>
        /// For non-empty text, builds literals and ComplexPieces in alternation, starting and
        /// ending with a literal. "Hi {name}!" gives "Hi ", name, "!", so n expressions make 2n+1
        /// entries.
        /// </summary>
        private TemplatePieceCollection CreatePieces(string template)
        {
            var pieces = new TemplatePieceCollection();
            if (!string.IsNullOrEmpty(template))
            {
                MatchCollection matches = _regex.Matches(template);

                int startIndex = 0;
                foreach (Match match in matches)
                {
                    string s = template.Substring(startIndex, match.Index - startIndex);
                    pieces.Add(s);

                    s = match.Groups["TOKEN"].Value;
                    if (Preprocessor != null)
                    {
                        s = Preprocessor.Translate(s);
                    }
                    pieces.Add(new ComplexPiece(s));

                    startIndex = match.Index + match.Length;
                }

                pieces.Add(template.Substring(startIndex));
            }

            return pieces;
        }

        private string ReplaceValues(TemplatePieceCollection pieces, Func<string, string> valuesParserFunc)
        {
            // One entry means no expressions, so the literal is returned directly; Count/2 below
            // equals the number of expressions.
            if (pieces.Count == 1)
            {
                return pieces.FirstOrDefault()?.ToString() ?? "";
            }

            var builder = new StringBuilder();
            var cache = new Dictionary<string, string>(pieces.Count / 2);

            ReplaceTemplate(builder, cache, pieces, valuesParserFunc);

            return builder.ToString();
        }

        private string ReplaceTemplate(TemplatePieceCollection pieces, Func<string, string> valuesParserFunc = null)
        {
            GlobalTiming.Start();

            var replaced = ReplaceValues(pieces, valuesParserFunc);
            // Applied only to the outermost result: \{ left unmatched by the regex becomes {, so
            // \{name} renders {name}, and token values are unescaped too.
            replaced = replaced.Replace(@"\" + DelimiterStart, DelimiterStart.ToString())
                .Replace(@"\" + DelimiterEnd, DelimiterEnd.ToString());

            GlobalTiming.Stop();

            return replaced;
        }

        private void ReplaceTemplate(StringBuilder builder, IDictionary<string, string> cache, TemplatePieceCollection pieces, Func<string, string> valuesParserFunc)
        {
            foreach (object piece in pieces)
            {
                if (piece is string)
                {
                    builder.Append(piece);
                    continue;
                }

                var currPiece = (TemplatePiece) piece;

                // Identical expression text is evaluated once per render, and the cache is shared
                // with recursive sub-renders.
                if (!cache.TryGetValue(currPiece.Template, out string val))
                {
                    var token = Tokens.Contains(currPiece.Token) ? Tokens[currPiece.Token] : _defaultToken;

                    if (token == null) throw new StringTemplateException("Undefined Token: " + currPiece.Token, currPiece.Token);

                    val = token.Evaluate(currPiece)?.ToString() ?? string.Empty;

                    if (valuesParserFunc != null)
                        val = valuesParserFunc.Invoke(val);

                    // A value containing the start delimiter is rendered straight into the
                    // builder, and val becomes null so nothing more is appended. It is not cached,
                    // so a repeated expression is evaluated and expanded again.
                    if (_isRecursive && val.IndexOf(DelimiterStart) > -1)
                    {
                        var subPieces = CreatePieces(val);
                        ReplaceTemplate(builder, cache, subPieces, valuesParserFunc);
                        val = null;
                    }
                    else
                    {
                        cache.Add(currPiece.Template, val);
                    }
                }

                builder.Append(val);
            }
        }

        /// <summary>
        /// A string form containing the start delimiter is evaluated again as one expression,
        /// whatever the recursion flag. A value of a registered extender type is converted back, so
        /// a DateTimeTypeExtender comes out as its DateTime.
        /// </summary>
        private object GetValue(TemplatePiece piece)
        {
            var token = Tokens.Contains(piece.Token) ? Tokens[piece.Token] : _defaultToken;

            if (token == null) throw new StringTemplateException("Undefined Token: " + piece.Token, piece.Token);

            var val = token.Evaluate(piece);

            string sval = val == null ? string.Empty : val.ToString();
            if (sval.IndexOf(DelimiterStart) > -1)
            {
                val = GetValue(new ComplexPiece(sval.Trim(_delimiters)));
            }

            foreach (var pair in TypeExtenders)
            {
                if (val != null && pair.Value == val.GetType())
                {
                    val = ((ITypeExtender) val).ConvertFrom(val);
                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// Returns the raw value of the token named Attributes, or null when none is registered.
        /// </summary>
        public object GetAttributesToken()
        {
            return Tokens.FirstOrDefault(t => t.Name == "Attributes")?.Token;
        }
    }
}
