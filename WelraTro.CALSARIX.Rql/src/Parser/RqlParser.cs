/*
 * Turns RQL script text into a QueryTree of QueryNode objects, using a GOLD parser whose grammar
 * tables are loaded once from an embedded resource into a shared static parser. GetQueryTree
 * builds a fresh parser from those shared tables and calls Parse in a loop. Each time a grammar
 * production is reduced, CreateNewObject maps its production index to a QueryNode built from the
 * child nodes and token texts, and that node replaces the reduction so parent productions can read
 * it. Instance fields carry state from one reduction to the next within a call: the attribute
 * builder, the dimensions used to qualify bare attribute names, and a query counter. Lexical,
 * syntax and internal parse errors become exceptions that carry the script and a snippet near the
 * failure.
 */
namespace WelraTro.CALSARIX.Rql.Parser
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using WelraTro.CALSARIX.Shared;
    using WelraTro.CALSARIX.Shared.Tree;

    /// <summary>
    /// Implements IParser. Each GetQueryTree call resets the per-call instance fields it reads and
    /// writes, and CreateNewObject relies on those fields during the reductions of that call.
    /// </summary>
    public class RqlParser : IParser
    {
        /// <summary>
        /// RQL text of the boolean constant true, computed once in the static constructor. The
        /// and/or reductions compare an operand's rendered RQL against this text to fold away
        /// constant operands.
        /// </summary>
        private static readonly string TrueCondition;
        /// <summary>
        /// RQL text of the boolean constant false, used in the same way as TrueCondition when
        /// and/or reductions fold constant operands.
        /// </summary>
        private static readonly string FalseCondition;

        /// <summary>
        /// Holds the loaded grammar tables for the whole process. GetQueryTree never parses with it
        /// directly; each call builds its own GOLD.Parser from it.
        /// </summary>
        private static readonly GOLD.Parser StaticParser;

        // Fields
        private INodeAttributeBuilder _attributeNodeBuilder;
        /// <summary>
        /// The parser for the current GetQueryTree call. CreateNewObject, Token, ParserExpression,
        /// GetNearText and GetStringNearError all read the current reduction or token position from
        /// it, so they are only meaningful while a parse is running.
        /// </summary>
        private GOLD.Parser _parser;
        /// <summary>
        /// Counts the query productions reduced in the current call. It restarts at 0 for each
        /// call, so the first query built gets id 1, the next gets id 2, and so on in reduction
        /// order.
        /// </summary>
        private int _queryId;
        /// <summary>
        /// Bracketed dimension identifier built from the caller's defaultDimension argument, or
        /// null when none is given. When set, it takes precedence over _currentDimension for every
        /// unqualified attribute name.
        /// </summary>
        private QueryNodeIdentifier _defaultDimension;
        /// <summary>
        /// Dimension taken from the most recently reduced dimension.attribute name in this call. A
        /// later bare attribute name inherits it when no default dimension was supplied.
        /// </summary>
        private QueryNodeIdentifier _currentDimension;
        /// <summary>
        /// Lock object for the grammar loading block in the static constructor; it is assigned just
        /// before that block.
        /// </summary>
        private static readonly object CtorLock;
        /// <summary>
        /// Characters GetNearText treats as the end of the offending token.
        /// </summary>
        private static readonly char[] _whiteSpace;

        /// <summary>
        /// Loads the grammar tables from the embedded resource "&lt;assembly
        /// name&gt;.Parser.Grammar.RqlDa.egt". Any failure, whether the resource is missing or the
        /// tables are unreadable, is wrapped in CalsarixInternalException. Because this runs in a static
        /// constructor, callers see that wrapped failure as a TypeInitializationException when they
        /// first touch the type.
        /// </summary>
        static RqlParser()
        {
            // Both texts come from the same QueryNode.GetConstant(...).ToRql() path that constant
            // predicate nodes render through, so a plain string comparison can detect a constant
            // operand.
            TrueCondition = QueryNode.GetConstant(true).ToRql();
            FalseCondition = QueryNode.GetConstant(false).ToRql();
            CtorLock = new object();
            _whiteSpace = new[] { ' ', '\t', '\r', '\n' };
            // Inside the lock, StaticParser is set only once; if it is already non-null the
            // constructor returns without reloading the tables.
            lock (CtorLock)
            {
                if (StaticParser != null)
                {
                    return;
                }
                try
                {
                    StaticParser = new GOLD.Parser();
                    var executingAssembly = Assembly.GetExecutingAssembly();
                    // The resource name is the assembly's simple name followed by the fixed
                    // suffix, so renaming the assembly or moving the grammar file changes the name
                    // looked up here.
                    var name = executingAssembly.GetName().Name + ".Parser.Grammar.RqlDa.egt";
                    // GetManifestResourceStream returns null rather than throwing when the name is
                    // not found, which is why the null check follows.
                    using (var stream = executingAssembly.GetManifestResourceStream(name))
                    {
                        if (stream == null)
                            throw new FileNotFoundException("Resource not found.", name);
                        var reader = new BinaryReader(stream);
                        // LoadTables reports failure through its return value, so a false result
                        // is turned into an exception here and then wrapped along with every other
                        // loading failure.
                        if (!StaticParser.LoadTables(reader))
                        {
                            throw new Exception("Unable to load parser table.");
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Every failure in the loading block, including the FileNotFoundException
                    // above, reaches callers as this one exception type with the original as its
                    // inner exception.
                    throw new CalsarixInternalException("RQLGrammarNotLoaded", exception);
                }
            }
        }

        /// <summary>
        /// Parses one RQL script and returns its tree, or null when the script is null or empty or
        /// the parse stops without an accepted root. A null attributeNodeBuilder falls back to a
        /// new NodeAttributeBuilder. Syntax, lexical and internal parser errors, and reductions
        /// that yield null, throw exceptions carrying the script and a nearby text snippet.
        /// NotSupportedException thrown from CreateNewObject for unsupported case forms passes
        /// through unchanged.
        /// </summary>
        public IQueryTree GetQueryTree(string rqlScript, INodeAttributeBuilder attributeNodeBuilder = null, string defaultDimension = null)
        {
            // The builder is replaced before the empty-script check, so even a call that returns
            // null leaves this instance holding the new builder.
            _attributeNodeBuilder = attributeNodeBuilder ?? new NodeAttributeBuilder();

            var tree = new QueryTree();
            if (string.IsNullOrEmpty(rqlScript))
            {
                return null;
            }
            // The default dimension is wrapped in square brackets before being turned into an
            // identifier; for example, "Sales" becomes the identifier text "[Sales]".
            _defaultDimension = defaultDimension == null ? null : new QueryNodeIdentifier($"[{defaultDimension}]");
            // Clears any dimension remembered from an earlier call, so an unqualified attribute at
            // the start of this script is never resolved against a previous script.
            _currentDimension = null;
            // Each call gets its own parser built from the shared tables, so the parse position
            // and reductions of this call are kept apart from StaticParser.
            _parser = new GOLD.Parser(StaticParser);
            _parser.Open(ref rqlScript);
            // Reset before parsing, so query ids start again at 1 for every script.
            _queryId = 0;
            var done = false;
            while (!done)
            {
                // Each Parse call advances the parser until it has something to report. Reading a
                // token needs no action, and every reduction is handed to CreateNewObject.
                switch (_parser.Parse())
                {
                    case GOLD.ParseMessage.TokenRead:
                        break;

                    case GOLD.ParseMessage.Reduction:
                        // The node built for the reduction replaces the raw reduction. Parent
                        // productions later fetch it through GetReductionSyntaxNode, which is how
                        // child nodes reach ParserExpression in CreateNewObject.
                        _parser.CurrentReduction = CreateNewObject(_parser.CurrentReduction as GOLD.Reduction);
                        if (_parser.CurrentReduction == null)
                        {
                            // A null node would break every parent reduction that casts its
                            // children, so parsing stops here. CreateNewObject yields null when a
                            // passthrough production's first child is itself null.
                            throw new CalsarixReductionErrorException(rqlScript, GetNearText(rqlScript));
                        }
                        break;

                    case GOLD.ParseMessage.Accept:
                        done = true;
                        // On accept the current reduction is the start symbol; the queryscript
                        // reductions build a QueryNodeScript, so this cast expects that type.
                        tree.Root = (QueryNodeScript)_parser.CurrentReduction;
                        break;

                    case GOLD.ParseMessage.InternalError:
                        throw new CalsarixInternalErrorException(rqlScript, GetNearText(rqlScript));

                    case GOLD.ParseMessage.LexicalError:
                        // Cannot recognize token
                        throw new CalsarixUnknownTokenException(rqlScript, GetNearText(rqlScript));

                    // This case and the group error case end the loop without setting a root, so
                    // GetQueryTree returns null for them instead of throwing.
                    case GOLD.ParseMessage.NotLoadedError:
                        // Table not loaded or bad file format
                        done = true;
                        break;

                    case GOLD.ParseMessage.SyntaxError:
                        // Parser didn't recognize the token
                        throw new CalsarixSyntaxErrorException(rqlScript, GetNearText(rqlScript));

                    case GOLD.ParseMessage.GroupError: // Inside a comment?
                        done = true;
                        break;
                }
            }
            // Root stays null only when the loop ended through one of the non-throwing stop cases,
            // and then the caller gets null instead of an empty tree.
            if (tree.Root != null)
            {
                return tree;
            }
            return null;
        }

        /// <summary>
        /// Builds the snippet reported with parse errors. The start is the position of the current
        /// nonterminal if the parser has one, otherwise the current token position. The end is the
        /// first whitespace at or after the token position. Only the first non-blank line of that
        /// span is returned, or null if every line is blank. Example: for "foo bar\nbaz" with no
        /// current nonterminal and token position 4, whitespace is found at 7, so the result is
        /// "bar".
        /// </summary>
        private string GetNearText(string rql)
        {
            int position;
            var currentNonTerminal = _parser.GetCurrentNonTerminal();
            position = currentNonTerminal?.Position()?.CharPosition ?? _parser.TokenCharPosition;
            int tokenEnd = rql.IndexOfAny(_whiteSpace, _parser.TokenCharPosition);
            // When no whitespace follows the token, IndexOfAny returns -1. In that case, or when
            // the whitespace lies at or before the start, the snippet runs to the end of the
            // script and the line split below trims it.
            return (tokenEnd > position ? rql.Substring(position, tokenEnd - position) : rql.Substring(position))
                .Split(new[] { '\r', '\n' }).FirstOrDefault(line => !string.IsNullOrWhiteSpace(line));
        }

        /// <summary>
        /// Builds the QueryNode for one reduced production, reading child nodes with
        /// ParserExpression and terminal text with Token by their position in the production. The
        /// parser reduces bottom-up, so every nonterminal child is already a QueryNode when its
        /// parent is built. The method writes _currentDimension and _queryId as a side effect.
        /// Productions without a case of their own, and a predicate that is already a
        /// not-expression, return their first child unchanged.
        /// </summary>
        private QueryNode CreateNewObject(GOLD.Reduction r)
        {
            // The reduced production's table index is cast straight to ProductionIndex, so the
            // enum must keep the same order as the productions in the loaded grammar table.
            var productionIndex = (ProductionIndex)r.Parent.TableIndex();

            switch (productionIndex)
            {
                case ProductionIndex.Objectname_Id:
                case ProductionIndex.Objectname_Quotedid:
                    // Identifiers keep the raw token text, so quoted and plain names differ by
                    // whatever text the lexer put into the token.
                    return new QueryNodeIdentifier(Token(0));

                case ProductionIndex.Qualifiedobjectname: // qualifiedobjectname=objectname;
                    // A single name produces a qualified object with a null qualifier part.
                    return new QueryNodeObjectQualified(null, (QueryNodeIdentifier)ParserExpression(0));

                case ProductionIndex.Qualifiedobjectname_Dot: // qualifiedobjectname=objectname dot objectname;
                    return new QueryNodeObjectQualified((QueryNodeIdentifier)ParserExpression(0), (QueryNodeIdentifier)ParserExpression(2));

                case ProductionIndex.Variablename_Localid: // variablename=<Local Id>;
                    return new QueryNodeIdentifier(Token(0));

                case ProductionIndex.Stringliteral_Stringliteral: // stringliteral=<String Literal>;
                    return new QueryNodeStringConstant(Token(0));

                case ProductionIndex.Integerliteral_Integerliteral: // integerliteral=<Integer Literal>;
                case ProductionIndex.Integerliteral_Hexliteral: // integerliteral=<Hex Literal>;
                    return new QueryNodeIntegerConstant(Token(0));

                case ProductionIndex.Idliteral_Id: // idliteral=<RQL Id>;
                    return new QueryNodeStringConstant(Token(0));

                case ProductionIndex.Replacerliteral_Replacerliteral: // replacerliteral=<Replacer Literal>;
                    return new QueryNodeReplaceableConstant(Token(0));

                case ProductionIndex.Numberliteral_Realliteral: // numberliteral=<Real Literal>;
                    return new QueryNodeRealConstant(Token(0));

                case ProductionIndex.Boolliteral_Trueliteral: // boolliteral=true;
                case ProductionIndex.Boolliteral_Falseliteral: // boolliteral=false;
                    return new QueryNodeBooleanConstant(Token(0));

                case ProductionIndex.Nullliteral_Null: // nullliteral=null;
                    return new QueryNodeNull();

                case ProductionIndex.Notnullliteral_Times: // notnullliteral=notnull;
                    return new QueryNodeNotNull();

                case ProductionIndex.Qualifiedattributename_Dot: // qualifiedattributename=qualifiedobjectname dot objectname;
                    // Records this dimension so that later bare attribute names without a default
                    // dimension resolve to it. Example: with no default, in "d.a, b" the name b is
                    // qualified by d.
                    _currentDimension = (QueryNodeIdentifier)ParserExpression(0);
                    return new QueryNodeDimensionAttribute(_currentDimension, (QueryNodeIdentifier)ParserExpression(2));

                case ProductionIndex.Qualifiedattributename: // qualifiedattributename=objectname;
                    // The default dimension wins whenever one was passed to GetQueryTree.
                    // Otherwise the last dimension.attribute seen earlier in reduction order is
                    // used, which may be null if none has been seen yet.
                    return new QueryNodeDimensionAttribute(_defaultDimension ?? _currentDimension, (QueryNodeIdentifier)ParserExpression(0));

                case ProductionIndex.Qualifiedlinkname_Minusgt_Dot: // qualifiedlinkname=dimension ->link;
                    // Positions 1 and 3 hold the dimension and link names; the arrow and other
                    // tokens between them are skipped.
                    return new QueryNodeLinkQualified((QueryNodeIdentifier)ParserExpression(1), (QueryNodeIdentifier)ParserExpression(3));

                case ProductionIndex.Functiondefinitionname_Id: // functiondefinitionname=<RQL Id>;
                    return new QueryNodeFunctionDefinitionName(Token(0));

                case ProductionIndex.Qualifiedkpiname_Dot: // qualifiedkpiname=qualifiedobjectname dot objectname;
                    return new QueryNodeKpiIdentifier((QueryNodeIdentifier)ParserExpression(0), (QueryNodeIdentifier)ParserExpression(2));

                case ProductionIndex.Qualifiedtreename: // qualifiedtreename=objectname;
                    return new QueryNodeTreeIdentifier((QueryNodeIdentifier)ParserExpression(0), null);

                case ProductionIndex.Qualifiedtreename_Dot: // qualifiedtreename=objectname dot objectname;
                    return new QueryNodeTreeIdentifier((QueryNodeIdentifier)ParserExpression(0), (QueryNodeIdentifier)ParserExpression(2));

                case ProductionIndex.Queryscript: // queryscript=statementlist;
                case ProductionIndex.Queryscript2: // queryscript=statementlist;
                case ProductionIndex.Queryscript3: // queryscript=statementlist;
                case ProductionIndex.Queryscript4: // queryscript=statementlist;
                    // All four queryscript productions build the same script node from their first
                    // child.
                    return new QueryNodeScript(ParserExpression(0));

                case ProductionIndex.Statementlist: // statementlist=statement;
                    // The first statement starts a new list, and the left-recursive rule below
                    // adds each later statement to the list built so far.
                    return new QueryNodeStatementList().AddStatement((QueryNodeStatement)ParserExpression(0));

                case ProductionIndex.Statementlist2: // statementlist=statementlist statement;
                    return ((QueryNodeStatementList)ParserExpression(0)).AddStatement((QueryNodeStatement)ParserExpression(1));

                case ProductionIndex.Declarestatement_Declare: // declarestatement=declare declarelist;
                    return new QueryNodeStatementDeclare((QueryNodeDeclareList)ParserExpression(1));

                case ProductionIndex.Declarelist: // declarelist=declare;
                    return new QueryNodeDeclareList().AddDeclare((QueryNodeDeclare)ParserExpression(0));

                case ProductionIndex.Declarelist_Comma: // declarelist=declarelist comma declare;
                    return ((QueryNodeDeclareList)ParserExpression(0)).AddDeclare((QueryNodeDeclare)ParserExpression(2));

                case ProductionIndex.Declare_Int_Eq: // declare=variablename int eq integerliteral;
                    // Each declare form takes the type from the production and the variable from
                    // position 1; the forms without an initializer pass null as the value.
                    return new QueryNodeDeclare(DeclareType.Int, (QueryNodeIdentifier)ParserExpression(1), (QueryNodeIntegerConstant)ParserExpression(3));

                case ProductionIndex.Declare_Int: // declare=variablename int;
                    return new QueryNodeDeclare(DeclareType.Int, (QueryNodeIdentifier)ParserExpression(1), null);

                case ProductionIndex.Declare_Double_Eq: // declare=variablename double eq numberliteral;
                    return new QueryNodeDeclare(DeclareType.Double, (QueryNodeIdentifier)ParserExpression(1), (QueryNodeRealConstant)ParserExpression(3));

                case ProductionIndex.Declare_Double: // declare=variablename double;
                    return new QueryNodeDeclare(DeclareType.Double, (QueryNodeIdentifier)ParserExpression(1), null);

                case ProductionIndex.Declare_String_Eq: // declare=variablename string eq stringliteral;
                    return new QueryNodeDeclare(DeclareType.String, (QueryNodeIdentifier)ParserExpression(1), (QueryNodeStringConstant)ParserExpression(3));

                case ProductionIndex.Declare_String: // declare=variablename string;
                    return new QueryNodeDeclare(DeclareType.String, (QueryNodeIdentifier)ParserExpression(1), null);

                case ProductionIndex.Retrievestatement_Retrieve: // retrievestatement=configurationlist paging retrieve query;
                    // Children are read at positions 0, 2 and 3: configuration list, paging and
                    // query; the retrieve keyword at position 1 is skipped.
                    return new QueryNodeStatementRetrieve((QueryNodeConfigurationCollection)ParserExpression(0), (QueryNodePages)ParserExpression(2), (QueryNodeRetrieveQuery)ParserExpression(3));

                case ProductionIndex.Createstatement_Create_Table_From: // createstatement=create table qualifiedobjectname indexdef from query;
                    // Create, define and load statements read the same positions: table name at 2,
                    // index definition at 3 and query at 5.
                    return new QueryNodeStatementCreate((QueryNodeObjectQualified)ParserExpression(2), (QueryNodeIndex)ParserExpression(3), (QueryNodeRetrieveQuery)ParserExpression(5));

                case ProductionIndex.Definestatement_Define_Table_From: // definestatement=define table qualifiedobjectname indexdef from query;
                    return new QueryNodeStatementDefine((QueryNodeObjectQualified)ParserExpression(2), (QueryNodeIndex)ParserExpression(3), (QueryNodeRetrieveQuery)ParserExpression(5));

                case ProductionIndex.Deletestatement_Delete_All: // deletestatement=delete from qualifiedobjectname all;
                    // The delete-all form passes a null condition, while the where form below
                    // passes the predicate at position 3.
                    return new QueryNodeStatementDelete((QueryNodeObjectQualified)ParserExpression(1), null);

                case ProductionIndex.Deletestatement_Delete_Condition: // deletestatement=delete from qualifiedobjectname where condition;
                    return new QueryNodeStatementDelete((QueryNodeObjectQualified)ParserExpression(1), (QueryNodePredicateExpression)ParserExpression(3));

                case ProductionIndex.Loadstatement_Load_Table_From: // loadstatement=load table qualifiedobjectname indexdef from query;
                    return new QueryNodeStatementLoad((QueryNodeObjectQualified)ParserExpression(2), (QueryNodeIndex)ParserExpression(3), (QueryNodeRetrieveQuery)ParserExpression(5));

                case ProductionIndex.Paging_Pages_Lparen_Comma_Rparen: // paging=pages lparen integerliteral comma rparen;
                    // This paging form leaves the third value null; the longer form below fills
                    // all three.
                    return new QueryNodePages((QueryNodeIntegerConstant)ParserExpression(2), (QueryNodeIntegerConstant)ParserExpression(4), null);

                case ProductionIndex.Paging_Pages_Lparen_Comma_Comma_Rparen: // paging=pages lparen integerliteral comma integerliteral rparen;
                    return new QueryNodePages((QueryNodeIntegerConstant)ParserExpression(2), (QueryNodeIntegerConstant)ParserExpression(4), (QueryNodeIntegerConstant)ParserExpression(6));

                case ProductionIndex.Paging: // paging=;
                    // An empty paging clause still builds a node with three null values, so a
                    // retrieve statement always receives a pages node.
                    return new QueryNodePages(null, null, null);

                case ProductionIndex.Rangestatement_Range: // rangestatement=range rangeexpression;
                    return new QueryNodeStatementRange((QueryNodeRangeExpression)ParserExpression(1));

                case ProductionIndex.Configurationlist_With: // configurationlist=with configuration; 
                    // The first configuration starts a collection; an empty configuration list
                    // also yields an empty collection, never null.
                    return new QueryNodeConfigurationCollection().AddItem((QueryNodeConfiguration)ParserExpression(1));

                case ProductionIndex.Configurationlist: // configurationlist=configurationlist comma configuration;
                    return ((QueryNodeConfigurationCollection)ParserExpression(0)).AddItem((QueryNodeConfiguration)ParserExpression(1));

                case ProductionIndex.Configurationlist2: // configurationlist=;
                    return new QueryNodeConfigurationCollection();

                case ProductionIndex.Configuration_Consolidation: // configuration=consolidation lparen semantic rparen;
                    return new QueryNodeConsolidation((QueryNodeIdentifier)ParserExpression(1), (QueryNodeIdentifier)ParserExpression(2));

                case ProductionIndex.Configuration: // configuration=configuration lparen leaf rparen;
                    // A configuration followed by a parenthesised leaf adds that leaf as a
                    // parameter to the consolidation built by the earlier reduction.
                    return ((QueryNodeConsolidation)ParserExpression(0)).AddParameter((QueryNodeLeaf)ParserExpression(1));

                case ProductionIndex.Indexdef_Index: // indexdef=index lparen objectnamelist rparen;
                    // The index definition wraps the name list built by the objectnamelist
                    // productions.
                    return new QueryNodeIndex((QueryNodeIdentifierList)ParserExpression(1));

                // In all four query forms the spec is at position 0, the retrieve list at 1 and
                // the parameter collection last, and each form increments _queryId before using
                // it. Because reductions complete bottom-up, ids follow the order in which queries
                // finish, starting from 1 in each call.
                case ProductionIndex.Query:
                    {
                        var retrieveList = (QueryNodeRetrieveList)ParserExpression(1);
                        var querySpec = (QueryNodeSpec)ParserExpression(0);
                        var parameterStatement = (QueryNodeParameterCollection)ParserExpression(2);
                        var spec = querySpec;
                        _queryId += 1;
                        // The plain form passes null for both the condition and the filter.
                        return new QueryNodeRetrieveQuery(retrieveList, null, null, parameterStatement, spec, _queryId);
                    }
                case ProductionIndex.Query_Condition:
                    {
                        var retrieveList = (QueryNodeRetrieveList)ParserExpression(1);
                        var querySpec = (QueryNodeSpec)ParserExpression(0);
                        // The condition sits at position 3, and the parameter collection follows
                        // at 4.
                        var condition = (QueryNodePredicateExpression)ParserExpression(3);
                        var parameterStatement = (QueryNodeParameterCollection)ParserExpression(4);
                        var spec = querySpec;
                        _queryId += 1;
                        return new QueryNodeRetrieveQuery(retrieveList, condition, null, parameterStatement, spec, _queryId);
                    }
                case ProductionIndex.Query_Filter:
                    {
                        var retrieveList = (QueryNodeRetrieveList)ParserExpression(1);
                        var querySpec = (QueryNodeSpec)ParserExpression(0);
                        // The filter takes the same position 3 a condition would take in the form
                        // above, but is passed in the filter slot while the condition stays null.
                        var filter = (QueryNodePredicateExpression)ParserExpression(3);
                        var parameterStatement = (QueryNodeParameterCollection)ParserExpression(4);
                        var spec = querySpec;
                        _queryId += 1;
                        return new QueryNodeRetrieveQuery(retrieveList, null, filter, parameterStatement, spec, _queryId);
                    }
                case ProductionIndex.Query_Condition_Filter:
                    {
                        var retrieveList = (QueryNodeRetrieveList)ParserExpression(1);
                        var querySpec = (QueryNodeSpec)ParserExpression(0);
                        // With both clauses present, the condition is at 3, the filter at 5 and
                        // the parameters at 6.
                        var condition = (QueryNodePredicateExpression)ParserExpression(3);
                        var filter = (QueryNodePredicateExpression)ParserExpression(5);
                        var parameterStatement = (QueryNodeParameterCollection)ParserExpression(6);
                        var spec = querySpec;
                        _queryId += 1;
                        return new QueryNodeRetrieveQuery(retrieveList, condition, filter, parameterStatement, spec, _queryId);
                    }
                case ProductionIndex.Queryspec_Distinct: // queryspec=distinct;
                    // The spec pairs a distinct flag with an optional top count. The distinct/top
                    // combinations in either order set the flag to true, and an empty spec yields
                    // false with no count.
                    return new QueryNodeSpec(true, null);

                case ProductionIndex.Queryspec_Top: // queryspec=top lparen integerliteral rparen;
                    return new QueryNodeSpec(false, (QueryNodeIntegerConstant)ParserExpression(1));

                case ProductionIndex.Queryspec_Top_Distinct: // queryspec=top lparen integerliteral rparen distinct;
                    return new QueryNodeSpec(true, (QueryNodeIntegerConstant)ParserExpression(1));

                case ProductionIndex.Queryspec_Distinct_Top: // queryspec=distinct top lparen integerliteral rparen;
                    return new QueryNodeSpec(true, (QueryNodeIntegerConstant)ParserExpression(2));

                case ProductionIndex.Queryspec: // queryspec=;
                    return new QueryNodeSpec(false, null);

                case ProductionIndex.Objectnamelist: // objectnamelist=objectname;
                    return new QueryNodeIdentifierList().AddObjectName((QueryNodeIdentifier)ParserExpression(0));

                case ProductionIndex.Objectnamelist_Comma: // objectnamelist=objectnamelist comma objectname;
                    return ((QueryNodeIdentifierList)ParserExpression(0)).AddObjectName((QueryNodeIdentifier)ParserExpression(2));

                case ProductionIndex.Retrievelist: // retrievelist=retrievelabelleditem;
                    return new QueryNodeRetrieveList().AddItem((QueryNodeRetrieveItem)ParserExpression(0));

                case ProductionIndex.Retrievelist_Comma: // retrievelist=retrievelist comma retrievelabelleditem; 
                    return ((QueryNodeRetrieveList)ParserExpression(0)).AddItem((QueryNodeRetrieveItem)ParserExpression(2));

                case ProductionIndex.Retrieveitem_Colon: // retrieveitem=label colon retrieveunlabelleditem;
                    // A label goes on the item built from the unlabelled production; the forms
                    // with an order spec also set its order from the order node.
                    return ((QueryNodeRetrieveItem)ParserExpression(2)).SetColumnLabel((QueryNodeIdentifier)ParserExpression(0));

                case ProductionIndex.Retrieveitem2: // retrieveitem=retrieveunlabelleditem orderspec;
                    return ((QueryNodeRetrieveItem)ParserExpression(0)).SetOrder(((QueryNodeOrderByType)ParserExpression(1)).OrderBy);

                case ProductionIndex.Retrieveitem_Colon2: // retrieveitem=label colon retrieveunlabelleditem orderspec;
                    return ((QueryNodeRetrieveItem)ParserExpression(2)).SetColumnLabel((QueryNodeIdentifier)ParserExpression(0)).SetOrder(((QueryNodeOrderByType)ParserExpression(3)).OrderBy);

                case ProductionIndex.Retrieveunlabelleditem:
                    {
                        // Wraps any retrievable expression as an item with no label or order yet.
                        return new QueryNodeRetrieveItem(ParserExpression(0));
                    }
                case ProductionIndex.Retrieveunlabelleditem_Lparen_Comma_Rparen:
                    {
                        var f = (QueryNodeOrderByType)ParserExpression(3);
                        // In this parenthesised form the expression is at position 1 and the order
                        // spec at position 3.
                        return new QueryNodeRetrieveItem(ParserExpression(1)).SetOrder(f.OrderBy);
                    }
                case ProductionIndex.Retrieveunlabelleditem2:
                    {
                        return new QueryNodeRetrieveItem(ParserExpression(0));
                    }
                case ProductionIndex.Treeitem_Tree_Lparen_Rparen: // treeitem=tree lparen qualifiedtreename rparen;
                    // The form without a path passes null; the dotted form passes the path
                    // identifier at position 5.
                    return new QueryNodeTreeItem((QueryNodeTreeIdentifier)ParserExpression(2), null);

                case ProductionIndex.Treeitem_Tree_Lparen_Rparen_Dot: // treeitem=tree lparen qualifiedtreename rparen dot path;
                    return new QueryNodeTreeItem((QueryNodeTreeIdentifier)ParserExpression(2), (QueryNodeIdentifier)ParserExpression(5));

                case ProductionIndex.Kpiitem_Kpi_Lparen_Rparen: // kpiitem=kpi lparen qualifiedkpiname rparen;
                    {
                        var f = (QueryNodeKpiIdentifier)ParserExpression(2);
                        // Both KPI item forms wrap the KPI node in a unary "+" expression, so
                        // callers receive a unary expression rather than a bare KPI item.
                        return new QueryNodeUnaryExpression(new QueryNodeKpiItem(f, null), "+");
                    }

                case ProductionIndex.Kpiitem_Kpi_Lparen_Rparen_Lparen_Rparen: // kpiitem=kpi lparen qualifiedkpiname rparen lparen functiondefinitionname rparen;
                    {
                        var f = (QueryNodeKpiIdentifier)ParserExpression(2);
                        var testName = (QueryNodeFunctionDefinitionName)ParserExpression(5);
                        // The second KPI form adds the function definition name at position 5 as
                        // the KPI item's second argument.
                        return new QueryNodeUnaryExpression(new QueryNodeKpiItem(f, testName), "+");
                    }

                case ProductionIndex.Orderspec_Order: // orderspec=order;
                case ProductionIndex.Orderspec_Asc: // orderspec=asc;
                case ProductionIndex.Orderspec_Ascending: // orderspec=ascending;
                    // "order" with no direction means ascending, the same as asc and ascending.
                    return new QueryNodeOrderByType(OrderByType.Ascending);

                case ProductionIndex.Orderspec_Desc: // orderspec=desc;
                case ProductionIndex.Orderspec_Descending: // orderspec=descending;
                    return new QueryNodeOrderByType(OrderByType.Descending);

                case ProductionIndex.Aggregation_Sum: // aggregation=sum;
                    // Each aggregation keyword becomes a type node; the value productions later
                    // read its Aggregation property.
                    return new QueryNodeAggregationType(AggregationType.Sum);

                case ProductionIndex.Aggregation_Max: // aggregation=max;
                    return new QueryNodeAggregationType(AggregationType.Max);

                case ProductionIndex.Aggregation_Min: // aggregation=min;
                    return new QueryNodeAggregationType(AggregationType.Min);

                case ProductionIndex.Aggregation_Avg: // aggregation=avg;
                    return new QueryNodeAggregationType(AggregationType.Avg);

                case ProductionIndex.Aggregation_Count: // aggregation=count;
                    return new QueryNodeAggregationType(AggregationType.Count);

                case ProductionIndex.Aggregation_Group: // aggregation=group;
                    return new QueryNodeAggregationType(AggregationType.Group);

                // Folds constant operands before building an or-node. Example: when the left side
                // renders as the true constant, left is returned and the right side is never read.
                // When the left renders as false, right is returned. The same checks then run on
                // the right side. Only when neither side is a constant is a new node built, with
                // the operator text at position 1.
                case ProductionIndex.Orexpression_Or: // orexpression=orexpression or andexpression;
                    {
                        var left = (QueryNodePredicateExpression)ParserExpression(0);
                        var rqlText = left.ToRql();
                        if (rqlText == TrueCondition)
                        {
                            return left;
                        }
                        var right = (QueryNodePredicateExpression)ParserExpression(2);
                        if (rqlText == FalseCondition)
                        {
                            return right;
                        }
                        rqlText = right.ToRql();
                        if (rqlText == TrueCondition)
                        {
                            return right;
                        }
                        if (rqlText == FalseCondition)
                        {
                            return left;
                        }
                        return new QueryNodeAndOrExpression(left, right, Token(1));
                    }
                // The mirror of the or-fold: a false left side is returned at once, a true left
                // yields the right side, a false right yields the right side and a true right
                // yields the left. Example: with a false left side the result is that false
                // constant whatever the right side holds.
                case ProductionIndex.Andexpression_And: // andexpression=andexpression and notexpression;
                    {
                        var notExpression = (QueryNodePredicateExpression)ParserExpression(0);
                        var sql = notExpression.ToRql();
                        if (sql == FalseCondition)
                        {
                            return notExpression;
                        }
                        var expression2 = (QueryNodePredicateExpression)ParserExpression(2);
                        if (sql == TrueCondition)
                        {
                            return expression2;
                        }
                        sql = expression2.ToRql();
                        if (sql == FalseCondition)
                        {
                            return expression2;
                        }
                        if (sql == TrueCondition)
                        {
                            return notExpression;
                        }
                        return new QueryNodeAndOrExpression(notExpression, expression2, Token(1));
                    }

                case ProductionIndex.Notexpression: // notexpression=predicateexpression;
                    // A plain predicate is wrapped in a non-negated not-expression. If the child
                    // is already a not-expression, for example the tree expression below or a
                    // parenthesised predicate, the switch breaks and the final return passes that
                    // child through, so no second wrapper is added.
                    if (!(ParserExpression(0) is QueryNodeNotExpression))
                    {
                        return new QueryNodeNotExpression((QueryNodePredicateExpression)ParserExpression(0), false);
                    }
                    break;
                case ProductionIndex.Notexpression_Not: // notexpression=not predicateexpression;
                    return new QueryNodeNotExpression((QueryNodePredicateExpression)ParserExpression(1), true);

                case ProductionIndex.Predicateexpression_Between_And: // predicateexpression=additiveexpression between additiveexpression and additiveexpression;
                    // The negated form shifts the bounds to positions 3 and 5 because of the extra
                    // not token.
                    return new QueryNodeBetweenExpression(ParserExpression(0), ParserExpression(2), ParserExpression(4), false);
                case ProductionIndex.Predicateexpression_Not_Between_And: // predicateexpression=additiveexpression not between additiveexpression and additiveexpression;
                    return new QueryNodeBetweenExpression(ParserExpression(0), ParserExpression(3), ParserExpression(5), true);

                case ProductionIndex.Predicateexpression_Is_Not_Null: // predicateexpression=additiveexpression is not null;
                    // The flag is true for "is not null" and false for "is null".
                    return new QueryNodeIsNullExpression(ParserExpression(0), true);

                case ProductionIndex.Predicateexpression_Is_Null: // predicateexpression=additiveexpression is null;
                    return new QueryNodeIsNullExpression(ParserExpression(0), false);

                case ProductionIndex.Predicateexpression_Like_Stringliteral: // predicateexpression=additiveexpression like stringliteral;
                case ProductionIndex.Predicateexpression_Like_Integerliteral: // predicateexpression=additiveexpression like integerliteral;
                case ProductionIndex.Predicateexpression_Like_Id: // predicateexpression=additiveexpression like idliteral;
                    // The operand at the literal position is read through Token and wrapped again
                    // as a string constant, so string, integer and id operands all compare as
                    // strings. Like and contains read position 2, while begins_with and ends_with
                    // read position 3.
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeStringConstant(Token(2)), StringCompareOperator.Like);

                case ProductionIndex.Predicateexpression_Like_Replacerliteral: // predicateexpression=additiveexpression like replacerliteral;
                    // Replacer literals are wrapped as replaceable constants, not string
                    // constants, with the same operand positions as the string forms.
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeReplaceableConstant(Token(2)), StringCompareOperator.Like);

                case ProductionIndex.Predicateexpression_Begins_With_Stringliteral: // predicateexpression=additiveexpression begins_with stringliteral;
                case ProductionIndex.Predicateexpression_Begins_With_Integerliteral: // predicateexpression=additiveexpression begins_with integerliteral;
                case ProductionIndex.Predicateexpression_Begins_With_Id: // predicateexpression=additiveexpression begins_with idliteral;
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeStringConstant(Token(3)), StringCompareOperator.BeginsWith);

                case ProductionIndex.Predicateexpression_Begins_Replacerliteral: // predicateexpression=additiveexpression begins_with replacerliteral;
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeReplaceableConstant(Token(3)), StringCompareOperator.BeginsWith);

                case ProductionIndex.Predicateexpression_Ends_With_Stringliteral: // predicateexpression=additiveexpression ends_with stringliteral;
                case ProductionIndex.Predicateexpression_Ends_With_Integerliteral: // predicateexpression=additiveexpression ends_with integerliteral;
                case ProductionIndex.Predicateexpression_Ends_With_Id: // predicateexpression=additiveexpression ends_with idliteral;
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeStringConstant(Token(3)), StringCompareOperator.EndsWith);

                case ProductionIndex.Predicateexpression_Ends_Replacerliteral: // predicateexpression=additiveexpression ends_with replacerliteral;
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeReplaceableConstant(Token(3)), StringCompareOperator.EndsWith);

                case ProductionIndex.Predicateexpression_Contains_Stringliteral: // predicateexpression=additiveexpression contains stringliteral;
                case ProductionIndex.Predicateexpression_Contains_Integerliteral: // predicateexpression=additiveexpression contains integerliteral;
                case ProductionIndex.Predicateexpression_Contains_Id: // predicateexpression=additiveexpression contains idliteral;
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeStringConstant(Token(2)), StringCompareOperator.Contains);

                case ProductionIndex.Predicateexpression_Contains_Replacerliteral: // predicateexpression=additiveexpression contains replacerliteral;
                    return new QueryNodeStringCompareExpression(ParserExpression(0), new QueryNodeReplaceableConstant(Token(2)), StringCompareOperator.Contains);

                case ProductionIndex.Predicateexpression_In: // predicateexpression=additiveexpression in rangeexpression;
                    return new QueryNodeInRangeExpression(ParserExpression(0), (QueryNodeRangeExpression)ParserExpression(2), false);

                case ProductionIndex.Predicateexpression_In_Lparen_Rparen: // predicateexpression=additiveexpression in lparen rparen;
                    // "in ()" builds a range expression node with a null range instead of an empty
                    // range list.
                    return new QueryNodeInRangeExpression(ParserExpression(0), null, false);

                case ProductionIndex.Predicateexpression_Not_In: // predicateexpression=additiveexpression not in rangeexpression;
                    return new QueryNodeInRangeExpression(ParserExpression(0), (QueryNodeRangeExpression)ParserExpression(3), true);

                //// High Precedence //////////////
                case ProductionIndex.Predicateexpression_Eq: // predicateexpression =additiveexpression  eq  additiveexpression ;
                case ProductionIndex.Predicateexpression_Ltgt: // predicateexpression =additiveexpression  ltgt  additiveexpression ;
                case ProductionIndex.Predicateexpression_Exclameq: // predicateexpression =additiveexpression  exclameq  additiveexpression ;
                case ProductionIndex.Predicateexpression_Gt: // predicateexpression =additiveexpression  gt  additiveexpression ;
                case ProductionIndex.Predicateexpression_Gteq: // predicateexpression =additiveexpression  gteq  additiveexpression ;
                case ProductionIndex.Predicateexpression_Lt: // predicateexpression =additiveexpression  lt  additiveexpression ;
                case ProductionIndex.Predicateexpression_Lteq: // predicateexpression =additiveexpression  lteq  additiveexpression ;
                    // All seven comparison operators build the same node type, with the operator's
                    // token text from position 1 telling them apart.
                    return new QueryNodeCompareExpression(ParserExpression(0), ParserExpression(2), Token(1));

                case ProductionIndex.Predicateexpression_Lparen_Rparen: // predicateexpression=lparen predicateexpression rparen;
                    // The parentheses leave no node; the inner predicate is returned as it is.
                    return ParserExpression(1);

                case ProductionIndex.Caseexpression_Else_End: // caseexpression=cases else additiveexpression end;
                    // The else value at position 2 is set on the case expression built from the
                    // when/then list.
                    return ((QueryNodeCaseExpression)ParserExpression(0)).SetElse(ParserExpression(2));

                case ProductionIndex.Caseexpression_Case_End: // caseexpression=case caseeqlist end;
                    // The case-by-equality and case-by-range forms, and all their list and pair
                    // productions, throw NotSupportedException. GetQueryTree does not catch it, so
                    // the exception reaches the caller.
                    throw new NotSupportedException();
                case ProductionIndex.Caseexpression_Case_End2: // caseexpression=case caserangelist end;
                    throw new NotSupportedException();
                case ProductionIndex.Casestart_Case: // casestart=case whenthenexpression;
                    // The first when/then pair starts a case expression with null initial values,
                    // and later pairs are added to it.
                    return new QueryNodeCaseExpression(null, null).AddCase((QueryNodeWhenThenExpression)ParserExpression(1));

                case ProductionIndex.Cases2: // cases=cases whenthenexpression;
                    return ((QueryNodeCaseExpression)ParserExpression(0)).AddCase((QueryNodeWhenThenExpression)ParserExpression(1));

                case ProductionIndex.Whenthenexpression_When_Then: // whenthenexpression=when predicateexpression then additiveexpression;
                    // The when predicate is at position 1 and the result value at position 3.
                    return new QueryNodeWhenThenExpression((QueryNodePredicateExpression)ParserExpression(1), ParserExpression(3));

                case ProductionIndex.Caserangelist_In: // caserangelist=in lparen caserangepair rparen;
                    throw new NotSupportedException();

                case ProductionIndex.Caserangelist: // caserangelist=caserangelist lparen caserangepair rparen;
                    throw new NotSupportedException();

                case ProductionIndex.Caserangepair_Colon_Semi: // caserangepair=rangeelement colon additiveexpression semi;
                    throw new NotSupportedException();

                case ProductionIndex.Caseeqlist_Eq: // caseeqlist=eq caseeqpair;
                    throw new NotSupportedException();

                case ProductionIndex.Caseeqlist: // caseeqlist=caseeqlist eq caseeqpair;
                    throw new NotSupportedException();

                case ProductionIndex.Caseeqpair_Colon_Semi: // caseeqpair=additiveexpression colon additiveexpression semi;
                    throw new NotSupportedException();

                case ProductionIndex.Additiveexpression_Plus: // additiveexpression=additiveexpression plus multiplicativeexpression;
                    // Addition, subtraction and the four multiplicative operators all become
                    // binary expressions that keep the operator's token text.
                    return new QueryNodeBinaryExpression(ParserExpression(0), ParserExpression(2), Token(1));

                case ProductionIndex.Additiveexpression_Minus: // additiveexpression=additiveexpression minus multiplicativeexpression;
                    return new QueryNodeBinaryExpression(ParserExpression(0), ParserExpression(2), Token(1));

                case ProductionIndex.Multiplicativeexpression_Times: // multiplicativeexpression=multiplicativeexpression times value;
                case ProductionIndex.Multiplicativeexpression_Div: // multiplicativeexpression=multiplicativeexpression div value;
                case ProductionIndex.Multiplicativeexpression_Amp: // multiplicativeexpression=multiplicativeexpression amp value;
                case ProductionIndex.Multiplicativeexpression_Pipe: // multiplicativeexpression=multiplicativeexpression pipe value;
                    return new QueryNodeBinaryExpression(ParserExpression(0), ParserExpression(2), Token(1));

                // multiplicativeexpression=nullif lparen multiplicativeexpression comma value rparen;
                case ProductionIndex.Multiplicativeexpression_Nullif_Lparen_Comma_Rparen:
                    // NULLIF is represented as a function call node named "NULLIF" with the two
                    // operands at positions 2 and 4.
                    return new QueryNodeFunctionCallExpression("NULLIF", ParserExpression(2), ParserExpression(4));

                case ProductionIndex.Attribute: // attribute=qualifiedattributename;
                    // All four attribute forms delegate to the builder supplied to GetQueryTree,
                    // passing null for the function name or link chain when the form lacks it. In
                    // the linked forms the chain comes first, so the attribute moves to position
                    // 1.
                    return _attributeNodeBuilder.GetAttributeNode((QueryNodeDimensionAttribute)ParserExpression(0), null, null);

                case ProductionIndex.Attribute_Lparen_Rparen: // attribute=qualifiedattributename lparen functiondefinitionname rparen;
                    return _attributeNodeBuilder.GetAttributeNode((QueryNodeDimensionAttribute)ParserExpression(0), (QueryNodeFunctionDefinitionName)ParserExpression(2), null);

                case ProductionIndex.Attribute2: // attribute=linkchain colon qualifiedattributename;
                    return _attributeNodeBuilder.GetAttributeNode((QueryNodeDimensionAttribute)ParserExpression(1), null, (QueryNodeLinkChain)ParserExpression(0));

                case ProductionIndex.Attribute_Lparen_Rparen2: // attribute=linkchain colon qualifiedattributename lparen functiondefinitionname rparen;
                    return _attributeNodeBuilder.GetAttributeNode((QueryNodeDimensionAttribute)ParserExpression(1), (QueryNodeFunctionDefinitionName)ParserExpression(3), (QueryNodeLinkChain)ParserExpression(0));

                case ProductionIndex.Linkchain_Colon: // linkchain=qualifiedlinkname colon;
                    // Link chains of one, two or three qualified links are built up with AddLink,
                    // in the order they appear in the production.
                    return new QueryNodeLinkChain((QueryNodeLinkQualified)ParserExpression(0));

                case ProductionIndex.Linkchain_Colon2:
                    return new QueryNodeLinkChain((QueryNodeLinkQualified)ParserExpression(0)).AddLink((QueryNodeLinkQualified)ParserExpression(1));

                case ProductionIndex.Linkchain_Colon3:
                    return new QueryNodeLinkChain().AddLink((QueryNodeLinkQualified)ParserExpression(0)).AddLink((QueryNodeLinkQualified)ParserExpression(1)).AddLink((QueryNodeLinkQualified)ParserExpression(2));

                case ProductionIndex.Value_Minus: // value=minus value;
                case ProductionIndex.Value_Plus: // value=plus value;
                    // The sign token at position 0 becomes the unary operator text.
                    return new QueryNodeUnaryExpression(ParserExpression(1), Token(0));

                case ProductionIndex.Value_Dot: // value=aggregation dot value;
                    // The dotted form "aggregation.value" builds the same node as the
                    // parenthesised form below.
                    return new QueryNodeAggregation(((QueryNodeAggregationType)ParserExpression(0)).Aggregation, ParserExpression(2));

                case ProductionIndex.Value_Lparen_Rparen: // value=aggregation lparen value rparen;
                    return new QueryNodeAggregation(((QueryNodeAggregationType)ParserExpression(0)).Aggregation, ParserExpression(2));

                case ProductionIndex.Value_Lparen_Comma_All_Rparen: // value=aggregation lparen value comma all rparen;
                    // Passes true as the extra flag for the all form; the forms with an order spec
                    // pass its OrderBy value too.
                    return new QueryNodeAggregation(((QueryNodeAggregationType)ParserExpression(0)).Aggregation, ParserExpression(2), true);

                case ProductionIndex.Value_Lparen_Comma_Rparen: // value=aggregation lparen value comma orderspec rparen;
                    {
                        var f = (QueryNodeOrderByType)ParserExpression(4);
                        return new QueryNodeAggregation(((QueryNodeAggregationType)ParserExpression(0)).Aggregation, ParserExpression(2), f.OrderBy);
                    }
                case ProductionIndex.Value_Lparen_Comma_Comma_All_Rparen: // value=aggregation lparen value comma orderspec comma all rparen;
                    {
                        var f = (QueryNodeOrderByType)ParserExpression(4);
                        return new QueryNodeAggregation(((QueryNodeAggregationType)ParserExpression(0)).Aggregation, ParserExpression(2), f.OrderBy, true);
                    }
                case ProductionIndex.Value_Lparen_Comma_All_Comma_Rparen: // value=aggregation lparen value comma all comma orderspec rparen;
                    {
                        // When all comes before the order spec, the order is read from position 6
                        // rather than 4.
                        var f = (QueryNodeOrderByType)ParserExpression(6);
                        return new QueryNodeAggregation(((QueryNodeAggregationType)ParserExpression(0)).Aggregation, ParserExpression(2), f.OrderBy, true);
                    }
                case ProductionIndex.Value_Lparen_Rparen2: // value=lparen additiveexpression rparen;
                    // Grouping parentheses are dropped and the inner expression is returned.
                    return ParserExpression(1);

                case ProductionIndex.Rangestart_Lparen: // rangestart=lparen rangeelement;
                    // A range starts with its first element after the opening parenthesis, and
                    // each comma adds the next element to the same range.
                    return new QueryNodeRangeExpression().AddElement((QueryNodeRangeElement)ParserExpression(1));

                case ProductionIndex.Rangelist_Comma: // rangelist=rangelist comma rangeelement;
                    return ((QueryNodeRangeExpression)ParserExpression(0)).AddElement((QueryNodeRangeElement)ParserExpression(2));

                case ProductionIndex.Rangeelement: // rangeelement=additiveexpression;
                    return new QueryNodeRangeElement(ParserExpression(0), null);

                case ProductionIndex.Rangeelement_Colon: // rangeelement=additiveexpression colon additiveexpression;
                    // A single value gives an element with a null second part; the colon form
                    // fills both parts.
                    return new QueryNodeRangeElement(ParserExpression(0), ParserExpression(2));

                case ProductionIndex.Rangeelement2: // rangeelement=notnull;
                    return new QueryNodeRangeElement(new QueryNodeNotNull(), null);

                case ProductionIndex.Treeexpression_Tree_Lparen_Comma_Eq_Comma_Comma_Rparen: // treeexpression=tree lparen qualifiedtreename comma attribute eq stringliteral comma level comma level rparen;
                    // The tree expression is wrapped in a non-negated not-expression so it can
                    // stand where a predicate is expected. Because the Notexpression case passes
                    // an existing not-expression through, it is not wrapped twice.
                    return new QueryNodeNotExpression(new QueryNodeTreeExpression((QueryNodeIdentifier)ParserExpression(2), (QueryNodeDimensionAttribute)ParserExpression(4), (QueryNodeStringConstant)ParserExpression(6), (QueryNodeLevel)ParserExpression(8), (QueryNodeLevel)ParserExpression(10)), false);

                case ProductionIndex.Level: // level=;
                    // An empty level means all levels; a bare integer is absolute, and a signed
                    // integer gives a Plus or Minus level with the number.
                    return new QueryNodeLevel(LevelType.All, null);

                case ProductionIndex.Level2: // level=integerliteral;
                    return new QueryNodeLevel(LevelType.Absolute, (QueryNodeIntegerConstant)ParserExpression(0));

                case ProductionIndex.Level_Plus: // level=plus integerliteral;
                    return new QueryNodeLevel(LevelType.Plus, (QueryNodeIntegerConstant)ParserExpression(1));

                case ProductionIndex.Level_Minus: // level=minus integerliteral;
                    return new QueryNodeLevel(LevelType.Minus, (QueryNodeIntegerConstant)ParserExpression(1));

                case ProductionIndex.Parameterstatement_Parameters: // parameterstatement=parameters parameterlist;
                    return (QueryNodeParameterCollection)ParserExpression(1);

                case ProductionIndex.Parameterstatement: // parameterstatement=;
                    // A missing parameters clause still yields an empty collection, so every query
                    // node gets a parameter collection.
                    return new QueryNodeParameterCollection();

                case ProductionIndex.Parameterlist: // parameterlist=parameter;
                    {
                        var parameters = new QueryNodeParameterCollection();
                        // The first parameter starts a new collection; the comma form adds each
                        // later parameter to the collection built so far.
                        parameters.Add((QueryNodeParameter)ParserExpression(0));
                        return parameters;
                    }
                case ProductionIndex.Parameterlist_Comma: // parameterlist=parameterlist comma parameter;
                    {
                        var parameters = (QueryNodeParameterCollection)ParserExpression(0);
                        parameters.Add((QueryNodeParameter)ParserExpression(2));
                        return parameters;
                    }
                case ProductionIndex.Parameter_Eq:
                    // Both properties are set with "as", so a child of another type leaves its
                    // property null instead of throwing.
                    return new QueryNodeParameter { ParameterName = ParserExpression(0) as QueryNodeDimensionAttribute, ParameterValue = ParserExpression(2) as QueryNodeLeaf };

                case ProductionIndex.Kpidefinition: // kpidefinition=kpidefinitionstart andexpression rparen;
                    // The KPI definition from the start production receives the expression at
                    // position 1 as its inner expression.
                    return ((QueryNodeKpiDefinition)ParserExpression(0)).SetInnerExpression(ParserExpression(1));

                case ProductionIndex.Kpidefinitionstart_Kpi_Measures: // kpidefinitionstart=kpi lparen measures comma;
                    return new QueryNodeKpiDefinition(KpiFormulaType.Measures, null);

                case ProductionIndex.Kpidefinitionstart_Kpi_Expressions: // kpidefinitionstart=kpi lparen qualifiedattributename comma;
                    // The expressions form keeps the attribute at position 2; the measures form
                    // passes null.
                    return new QueryNodeKpiDefinition(KpiFormulaType.Expressions, (QueryNodeDimensionAttribute)ParserExpression(2));

                case ProductionIndex.Kpiadditiveexpression_Plus: // kpiadditiveexpression=kpiadditiveexpression plus kpimultiplicativeexpression;
                case ProductionIndex.Kpiadditiveexpression_Minus: // kpiadditiveexpression=kpiadditiveexpression minus kpimultiplicativeexpression;
                case ProductionIndex.Kpimultiplicativeexpression_Times: // kpimultiplicativeexpression=kpimultiplicativeexpression times kpinegateexpression;
                case ProductionIndex.Kpimultiplicativeexpression_Div: // kpimultiplicativeexpression=kpimultiplicativeexpression div negateexpression;
                    // The four KPI arithmetic productions build the same node type, with the
                    // operator text at position 1.
                    return new QueryNodeKpiBinaryExpression(ParserExpression(0), ParserExpression(2), Token(1));

                case ProductionIndex.Kpinegateexpression_Minus: // kpinegateexpression=minus kpinegateexpression;
                    return new QueryNodeKpiUnaryExpression(ParserExpression(1), Token(0));

                case ProductionIndex.Kpiterm: // kpiterm=qualifiedobjectname;
                    return new QueryNodeKpiTerm((QueryNodeObjectQualified)ParserExpression(0), null);

                case ProductionIndex.Kpiterm_Lparen_Rparen: // kpiterm=qualifiedobjectname lparen functiondefinitionname rparen;
                    return new QueryNodeKpiTerm((QueryNodeObjectQualified)ParserExpression(0), (QueryNodeFunctionDefinitionName)ParserExpression(2));

                case ProductionIndex.Kpivalue_Lparen_Rparen: // kpivalue=lparen kpiadditiveexpression rparen;
                    // Parentheses around a KPI expression are dropped.
                    return ParserExpression(1);

                default:
                    break;
            }
            // Passthrough for productions without a case of their own, and for an existing
            // not-expression. The first child must be a QueryNode or the cast fails; if it is
            // null, GetQueryTree throws a reduction error.
            return ParserExpression(0);
        }

        /// <summary>
        /// Returns up to 20 characters starting at the current token position. Example: with a
        /// 30-character expression and token position 25, Math.Min(20, 5) gives the last 5
        /// characters.
        /// </summary>
        private string GetStringNearError(string expr)
        {
            var index = _parser.TokenCharPosition;
            return expr.Substring(index, Math.Min(20, expr.Length - index));
        }

        /// <summary>
        /// Fetches a reduced child by its position in the production and casts it to QueryNode; a
        /// terminal child at that position makes the cast throw.
        /// </summary>
        private QueryNode ParserExpression(int index) => (QueryNode)_parser.GetReductionSyntaxNode(index);

        /// <summary>
        /// Fetches the child at the given position as a string, as used for token text; a child
        /// that is not a string makes the cast throw.
        /// </summary>
        private string Token(int index) => (string)_parser.GetReductionSyntaxNode(index);
    }
}
