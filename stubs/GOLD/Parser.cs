// Stands in for the GOLD parser engine: the parser driver, its messages and the reductions it reports.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GOLD
{
    public enum ParseMessage
    {
        TokenRead,
        Reduction,
        Accept,
        NotLoadedError,
        LexicalError,
        SyntaxError,
        GroupError,
        InternalError
    }

    public class Position
    {
        public int CharPosition { get; internal set; }
    }

    internal class Token
    {
        public Symbol Symbol;
        public object Data;
        public int CharPosition;
        public int State;
    }

    public class Reduction
    {
        internal Token[] Tokens;
        internal int CharPosition;

        public Production Parent { get; internal set; }

        public Position Position()
        {
            return new Position { CharPosition = CharPosition };
        }
    }

    public class Parser
    {
        private Grammar m_grammar;
        private string m_text;
        private int m_position;
        private Token m_lookahead;
        private Stack<Token> m_stack;
        private Reduction m_reduction;
        private Reduction m_currentNonTerminal;

        public Parser()
        {
        }

        public Parser(Parser tables)
        {
            m_grammar = tables.m_grammar;
        }

        public int TokenCharPosition { get; private set; }

        public object CurrentReduction
        {
            get { return m_stack.Peek().Data; }
            set { m_stack.Peek().Data = value; }
        }

        public bool LoadTables(BinaryReader reader)
        {
            try
            {
                m_grammar = Grammar.Load(new StreamReader(reader.BaseStream, Encoding.UTF8).ReadToEnd());
                return true;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }

        public void Open(ref string text)
        {
            m_text = text;
            m_position = 0;
            m_lookahead = null;
            m_stack = new Stack<Token>();
            m_stack.Push(new Token());
            TokenCharPosition = 0;
        }

        public Reduction GetCurrentNonTerminal()
        {
            return m_currentNonTerminal;
        }

        public object GetReductionSyntaxNode(int index)
        {
            return m_reduction.Tokens[index].Data;
        }

        public ParseMessage Parse()
        {
            m_currentNonTerminal = null;
            if (m_grammar == null || m_stack == null)
                return ParseMessage.NotLoadedError;
            if (m_lookahead == null)
            {
                var token = m_grammar.Read(m_text, ref m_position);
                if (token == null)
                {
                    TokenCharPosition = m_position;
                    return ParseMessage.LexicalError;
                }
                m_lookahead = token;
                TokenCharPosition = token.CharPosition;
                return ParseMessage.TokenRead;
            }
            int action = m_grammar.Action(m_stack.Peek().State, m_lookahead.Symbol);
            if (m_grammar.IsAccept(action))
                return ParseMessage.Accept;
            if (action == int.MaxValue)
                return ParseMessage.SyntaxError;
            if (action >= 0)
            {
                m_lookahead.State = action;
                m_stack.Push(m_lookahead);
                m_lookahead = null;
                return Parse();
            }
            var production = m_grammar.Production(action);
            var children = new Token[production.Body.Length];
            for (int i = children.Length - 1; i >= 0; i--)
                children[i] = m_stack.Pop();
            m_reduction = new Reduction { Parent = production, Tokens = children, CharPosition = children.Length > 0 ? children[0].CharPosition : m_lookahead.CharPosition };
            m_stack.Push(new Token { Symbol = production.Head, Data = m_reduction, CharPosition = m_reduction.CharPosition, State = m_grammar.Goto(m_stack.Peek().State, production.Head) });
            m_currentNonTerminal = m_reduction;
            return ParseMessage.Reduction;
        }
    }
}
