// Stands in for the GOLD parser engine: reads a plain-text grammar and builds its tokenizer and LALR(1) tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GOLD
{
    internal class Symbol
    {
        public int Index;
        public string Name;
        public bool Terminal;
        public bool Skip;
        public bool Literal;
        public Regex Pattern;
    }

    public class Production
    {
        internal int Index;
        internal Symbol Head;
        internal Symbol[] Body;

        public int TableIndex()
        {
            return Index;
        }
    }

    internal class Grammar
    {
        private const int Accept = int.MinValue;
        private readonly List<Symbol> m_symbols = new List<Symbol>();
        private readonly Dictionary<string, Symbol> m_byName = new Dictionary<string, Symbol>();
        private readonly List<Production> m_productions = new List<Production>();
        private Dictionary<int, int>[] m_actions;
        private Dictionary<int, int>[] m_gotos;
        internal Symbol Eof;

        internal static Grammar Load(string text)
        {
            var grammar = new Grammar();
            grammar.Read(text);
            grammar.Build();
            return grammar;
        }

        private void Read(string text)
        {
            var options = RegexOptions.CultureInvariant | RegexOptions.IgnoreCase;
            string start = null;
            var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("!"));
            var rules = new List<string[]>();
            foreach (var line in lines)
            {
                var m = Regex.Match(line, @"^(\w+)\s*([=~])\s*(?:'(.*)'|/(.*)/)$");
                if (line.StartsWith("Start "))
                {
                    start = line.Substring(6).Trim();
                }
                else if (line.StartsWith("CaseSensitive "))
                {
                    if (bool.Parse(line.Substring(14).Trim()))
                        options &= ~RegexOptions.IgnoreCase;
                }
                else if (line.StartsWith("<"))
                {
                    var parts = line.Split(new[] { "::=" }, StringSplitOptions.None);
                    if (parts.Length != 2)
                        throw new FormatException("Bad production: " + line);
                    rules.Add(new[] { parts[0].Trim() }.Concat(parts[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToArray());
                }
                else if (m.Success)
                {
                    var literal = m.Groups[3].Success;
                    var pattern = literal ? Regex.Escape(m.Groups[3].Value) : m.Groups[4].Value;
                    Add(new Symbol { Name = m.Groups[1].Value, Terminal = true, Skip = m.Groups[2].Value == "~", Literal = literal, Pattern = new Regex(@"\G(?:" + pattern + ")", options) });
                }
                else
                {
                    throw new FormatException("Bad line: " + line);
                }
            }
            Eof = Add(new Symbol { Name = "EOF", Terminal = true });
            foreach (var rule in rules)
            {
                foreach (var name in rule.Where(n => n.StartsWith("<") && !m_byName.ContainsKey(n)))
                {
                    Add(new Symbol { Name = name });
                }
            }
            foreach (var rule in rules)
            {
                m_productions.Add(new Production { Index = m_productions.Count, Head = Find(rule[0]), Body = rule.Skip(1).Select(Find).ToArray() });
            }
            var augmented = Add(new Symbol { Name = "<S'>" });
            m_productions.Add(new Production { Index = m_productions.Count, Head = augmented, Body = new[] { Find(start) } });
        }

        private Symbol Add(Symbol symbol)
        {
            symbol.Index = m_symbols.Count;
            m_symbols.Add(symbol);
            m_byName.Add(symbol.Name, symbol);
            return symbol;
        }

        private Symbol Find(string name)
        {
            if (name == null || !m_byName.TryGetValue(name, out var symbol) || symbol.Skip)
                throw new FormatException("Unknown symbol: " + name);
            return symbol;
        }

        private void Build()
        {
            int count = m_symbols.Count;
            var nullable = new bool[count];
            var first = m_symbols.Select(s => s.Terminal ? new HashSet<int> { s.Index } : new HashSet<int>()).ToArray();
            for (var changed = true; changed;)
            {
                changed = false;
                foreach (var p in m_productions)
                {
                    foreach (var s in p.Body)
                    {
                        var before = first[p.Head.Index].Count;
                        first[p.Head.Index].UnionWith(first[s.Index]);
                        changed |= first[p.Head.Index].Count != before;
                        if (!nullable[s.Index])
                            break;
                    }
                    if (!nullable[p.Head.Index] && p.Body.All(s => nullable[s.Index]))
                        nullable[p.Head.Index] = changed = true;
                }
            }
            var byHead = m_productions.ToLookup(p => p.Head.Index);

            var kernels = new List<int[]>();
            var stateOf = new Dictionary<string, int>();
            var transitions = new List<Dictionary<int, int>>();
            Func<int[], int> state = kernel =>
            {
                var key = string.Join(",", kernel);
                if (!stateOf.TryGetValue(key, out var index))
                {
                    stateOf.Add(key, index = kernels.Count);
                    kernels.Add(kernel);
                    transitions.Add(null);
                }
                return index;
            };
            Func<IEnumerable<int>, List<int>> closure0 = kernel =>
            {
                var items = new List<int>(kernel);
                var seen = new HashSet<int>(items);
                for (int i = 0; i < items.Count; i++)
                {
                    var p = m_productions[items[i] / 32];
                    int dot = items[i] % 32;
                    if (dot < p.Body.Length && !p.Body[dot].Terminal)
                    {
                        foreach (var q in byHead[p.Body[dot].Index])
                        {
                            if (seen.Add(q.Index * 32))
                                items.Add(q.Index * 32);
                        }
                    }
                }
                return items;
            };
            state(new[] { (m_productions.Count - 1) * 32 });
            for (int s = 0; s < kernels.Count; s++)
            {
                transitions[s] = closure0(kernels[s])
                    .Where(i => i % 32 < m_productions[i / 32].Body.Length)
                    .GroupBy(i => m_productions[i / 32].Body[i % 32].Index)
                    .ToDictionary(g => g.Key, g => state(g.Select(i => i + 1).OrderBy(i => i).ToArray()));
            }

            var lookaheads = kernels.Select(k => k.ToDictionary(i => i, i => new HashSet<int>())).ToArray();
            lookaheads[0][(m_productions.Count - 1) * 32].Add(Eof.Index);
            var work = new Queue<int>(new[] { 0 });
            var queued = new HashSet<int> { 0 };
            Func<int, Dictionary<int, HashSet<int>>> closure = s =>
            {
                var items = lookaheads[s].ToDictionary(e => e.Key, e => new HashSet<int>(e.Value));
                var pending = new Queue<int>(items.Keys);
                while (pending.Count > 0)
                {
                    int item = pending.Dequeue();
                    var p = m_productions[item / 32];
                    int dot = item % 32;
                    if (dot >= p.Body.Length || p.Body[dot].Terminal)
                        continue;
                    var follow = new HashSet<int>();
                    int k = dot + 1;
                    for (; k < p.Body.Length; k++)
                    {
                        follow.UnionWith(first[p.Body[k].Index]);
                        if (!nullable[p.Body[k].Index])
                            break;
                    }
                    if (k == p.Body.Length)
                        follow.UnionWith(items[item]);
                    foreach (var q in byHead[p.Body[dot].Index])
                    {
                        var added = !items.TryGetValue(q.Index * 32, out var set);
                        if (added)
                            items.Add(q.Index * 32, set = new HashSet<int>());
                        int before = set.Count;
                        set.UnionWith(follow);
                        if (added || set.Count != before)
                            pending.Enqueue(q.Index * 32);
                    }
                }
                return items;
            };
            while (work.Count > 0)
            {
                int s = work.Dequeue();
                queued.Remove(s);
                foreach (var item in closure(s))
                {
                    var p = m_productions[item.Key / 32];
                    if (item.Key % 32 >= p.Body.Length)
                        continue;
                    int target = transitions[s][p.Body[item.Key % 32].Index];
                    var set = lookaheads[target][item.Key + 1];
                    int before = set.Count;
                    set.UnionWith(item.Value);
                    if (set.Count != before && queued.Add(target))
                        work.Enqueue(target);
                }
            }

            m_actions = new Dictionary<int, int>[kernels.Count];
            m_gotos = new Dictionary<int, int>[kernels.Count];
            for (int s = 0; s < kernels.Count; s++)
            {
                m_gotos[s] = transitions[s].Where(t => !m_symbols[t.Key].Terminal).ToDictionary(t => t.Key, t => t.Value);
                var actions = m_actions[s] = transitions[s].Where(t => m_symbols[t.Key].Terminal).ToDictionary(t => t.Key, t => t.Value);
                foreach (var item in closure(s).Where(i => i.Key % 32 == m_productions[i.Key / 32].Body.Length).OrderBy(i => i.Key))
                {
                    int production = item.Key / 32;
                    foreach (var terminal in item.Value)
                    {
                        int action = production == m_productions.Count - 1 ? Accept : -production - 1;
                        if (!actions.ContainsKey(terminal))
                            actions.Add(terminal, action);
                    }
                }
            }
        }

        internal Token Read(string text, ref int position)
        {
            while (true)
            {
                if (position >= text.Length)
                    return new Token { Symbol = Eof, Data = "", CharPosition = text.Length };
                Symbol best = null;
                int length = 0;
                foreach (var symbol in m_symbols.Where(s => s.Pattern != null))
                {
                    var m = symbol.Pattern.Match(text, position);
                    if (m.Success && (m.Length > length || m.Length == length && length > 0 && symbol.Literal && !best.Literal))
                    {
                        best = symbol;
                        length = m.Length;
                    }
                }
                if (best == null || length == 0)
                    return null;
                var token = new Token { Symbol = best, Data = text.Substring(position, length), CharPosition = position };
                position += length;
                if (!best.Skip)
                    return token;
            }
        }

        internal int Action(int state, Symbol terminal)
        {
            return m_actions[state].TryGetValue(terminal.Index, out var action) ? action : int.MaxValue;
        }

        internal bool IsAccept(int action)
        {
            return action == Accept;
        }

        internal Production Production(int action)
        {
            return m_productions[-action - 1];
        }

        internal int Goto(int state, Symbol nonterminal)
        {
            return m_gotos[state][nonterminal.Index];
        }
    }
}
