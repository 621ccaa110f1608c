/*
 * Hosts a formula editor for a KPI: a module tree beside an AvalonEdit-based editor, with operator
 * buttons and a validation label. When the tree loads, the control copies KpiNode.Formula into the
 * editor. Depending on the KPI's formula mode, it then builds keyword collections either for
 * expressions and functions or for fact-set measures, each with completion entries, highlight
 * patterns and drop handlers that use FindSegment to rewrite text around the caret. Each edit
 * clones KpiNode with the new text and hands it to a BackgroundWorker running MetaValidator. The
 * shared ValidationResult property carries the outcome to the completed handler, which shows the
 * message and raises ContainsErrorsChanged.
 */
using ICSharpCode.AvalonEdit.Editing;
using WelraTro.Controls.General;
using WelraTro.Framework;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WelraTro.Controls.Configuration
{
    public partial class KpiEditorControl : UserControl
    {
        /// <summary>
        /// Carries the validation outcome to ContainsErrorsChanged subscribers; the constructor is
        /// internal, so only code in this assembly creates it.
        /// </summary>
        public class FormulaErrorChangedEventArgs : EventArgs
        {
            private readonly KpiValidationResult m_validationResult;

            public KpiValidationResult ValidationResult
            {
                get
                {
                    return m_validationResult;
                }
            }

            internal FormulaErrorChangedEventArgs(KpiValidationResult validationResult)
            {
                m_validationResult = validationResult;
            }
        }

        public delegate void FormulaErrorChangedEventHandler(object sender, FormulaErrorChangedEventArgs e);

        /// <summary>
        /// Raised after each completed validation run, whether or not the valid state changed since
        /// the previous run.
        /// </summary>
        public event FormulaErrorChangedEventHandler ContainsErrorsChanged;

        /// <summary>
        /// Supplies the meta-info service and data source; must be set before the tree loads,
        /// otherwise the load handler throws InvalidOperationException.
        /// </summary>
        public ConfigurationContext Context { get; set; }

        /// <summary>
        /// Passed to the expressions dialog opened from the module tree.
        /// </summary>
        public string IntegrationName { get; set; }

        /// <summary>
        /// The KPI being edited. Its Formula seeds the editor and its KpiFormulaMode chooses the
        /// keyword set; edits are validated on clones and not written back here, but
        /// ContainsPeriodFunction is updated whenever a non-blank formula is validated.
        /// </summary>
        public WelraTro.Reporting.KpiNode KpiNode { get; set; }

        /// <summary>
        /// Meta info from the latest load, limited either to expressions and functions or to
        /// modules, depending on the formula mode.
        /// </summary>
        private MetaInfo _metainfo;

        private BackgroundWorker m_ValidationBackgroundWorker;

        /// <summary>
        /// Set when an edit arrives while a validation run is in progress, so the completed handler
        /// starts one more run with the editor's latest text; several such edits collapse into that
        /// single run.
        /// </summary>
        private bool m_validationPending;

        /// <summary>
        /// Gets the formula from the AvalonEditor
        /// </summary>
        public string Formula
        {
            // Read this to get the edited formula, since editor changes are not copied into
            // KpiNode.
            get
            {
                return m_formulaEditor.Text;
            }
        }

        /// <summary>
        /// Written on the worker thread in DoWork and read on completion; holds only the outcome of
        /// the most recent run.
        /// </summary>
        public KpiValidationResult ValidationResult { get; set; }

        public KpiEditorControl()
        {
            InitializeComponent();

            m_moduleTree.ManageExpressionsClicked += m_moduleTree_ManageExpressionsClicked;

            // Replaces the resolver assigned in InitializeComponent with the KPI-specific one.
            m_moduleTree.ItemNodeDataObjectResolver = new ItemNodeDataObjectResolverKPI();

            m_formulaEditor.TextChanged += m_formulaEditor_TextChanged;

            // The worker is created once and reused; the IsBusy checks elsewhere keep it to one
            // run at a time.
            m_ValidationBackgroundWorker = new BackgroundWorker();
            m_ValidationBackgroundWorker.DoWork += new DoWorkEventHandler(m_ValidationBackgroundWorker_DoWork);
            m_ValidationBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_ValidationBackgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Builds all editor keywords and fills the module tree. It runs when the tree raises Load
        /// and again after the expressions dialog closes, each time resetting the editor text to
        /// KpiNode.Formula.
        /// </summary>
        private void m_moduleTree_Load(object sender, EventArgs e)
        {
            // At design time Context is not set, so nothing is loaded.
            if (this.DesignMode) return;

            if (Context == null) throw new InvalidOperationException("Context not set");

            using (new UIHelper.HourGlass())
            {
                // KpiNode is dereferenced here without a check, so it must be set as well.
                m_formulaEditor.Text = this.KpiNode.Formula;

                #region Creation of keywords

                #region Expression keywords

                if (this.KpiNode.KpiFormulaMode == WelraTro.Reporting.KpiFormulaMode.Expressions)
                {
                    // Expressions mode requests expressions and functions together; both feed the
                    // keyword collections and the module tree.
                    this._metainfo = this.Context.MetaInfoService.GetMetaInfo(this.Context.DataSource, MetaInfoTypes.Expressions | MetaInfoTypes.Functions);

                    #region Expression

                    SyntaxKeywordCollection expressionKeywords = null;
                    // With no expressions this collection stays null, which also makes the
                    // function autocomplete filter reject every position.
                    if (this._metainfo.Expressions != null && this._metainfo.Expressions.Count() > 0)
                    {
                        // The \b anchors highlight a keyword only as a whole word.
                        expressionKeywords = new SyntaxKeywordCollection()
                        {
                            ForegroundColor = Color.Blue,
                            SyntaxHighlightRegex = @"\b{0}\b"
                        };

                        expressionKeywords.AutocompleteRule.AutocompleteRegex = @"\w";
                        expressionKeywords.AutocompleteRule.OffsetIncrement = -1;

                        //Custom dropping within brackets
                        expressionKeywords.CustomDrop = delegate (TextArea textArea, object data)
                         {
                             // Drop payloads arrive wrapped in a DataContainer; anything other
                             // than an ExpressionNode is ignored.
                             var expression = ((data as DataContainer).Data as Reporting.ExpressionNode);
                             if (expression != null)
                             {
                                 // Uses the parent's name as the set name, giving the same
                                 // "[Set].[Name]" form that the completion entries use.
                                 var replaceText = string.Format("[{0}].[{1}]", expression.Parent.Name, expression.Name);


                                 var currentPosition = textArea.Caret.Offset;
                                 // With brackets escaped, spaces inside a "[...]" part stay in the
                                 // word, so a reference such as "[My Set].[X]" is found as one
                                 // segment.
                                 var segment = FindSegment(textArea.Document.Text, currentPosition, KeywordCharacters, true);
                                 if (segment != null)
                                 {
                                     //check inside function
                                     var functionSegment = FindSegment(textArea.Document.Text, currentPosition, FunctionCharacters, false);
                                     // Example: in "[S].[X](YTD)" with the caret on T, the keyword
                                     // segment is "YTD" (3 chars) and the function segment is
                                     // "(YTD)" (5 chars). The drop is therefore ignored rather
                                     // than placing an expression inside function parentheses.
                                     if (functionSegment != null && functionSegment.Length > segment.Length)
                                     {
                                         return;
                                     }
                                 }

                                 if (segment != null)
                                 {
                                     // Dropping onto an existing reference replaces the whole
                                     // "[Set].[Name]" run; elsewhere the reference is inserted at
                                     // the caret.
                                     textArea.Document.Replace(segment, replaceText);
                                 }
                                 else
                                 {
                                     textArea.Document.Insert(currentPosition, replaceText);
                                 }
                             }
                         };

                        var imageSource = Framework.Resources.funnel_16.ToBitmapImage();
                        foreach (var expressionSet in this._metainfo.Expressions)
                        {
                            // Each entry is shown and inserted as "[Set].[Name]"; SimpleFormText
                            // keeps the bare name, which the function autocomplete filter compares
                            // against.
                            expressionKeywords.AddRange((from exp in expressionSet.Nodes.OfType<Reporting.ExpressionNode>()
                                                         select new CompletionData(string.Format("[{0}].[{1}]", expressionSet.Name, exp.Name))
                                                         {
                                                             // The description falls back to the node name when
                                                             // DisplayName is blank, and puts the expression's
                                                             // description on a second line.
                                                             Description = string.Format("{0} / {1}{2}{3}", expressionSet.Name, string.IsNullOrWhiteSpace(exp.DisplayName) ? exp.Name : exp.DisplayName, Environment.NewLine, exp.Description),
                                                             Content = string.Format("[{0}].[{1}]", expressionSet.Name, exp.Name),
                                                             Image = imageSource,
                                                             SimpleFormText = exp.Name
                                                         }));
                        }

                        expressionKeywords.DataObjectType = "ExpressionNode";
                    }

                    #endregion

                    #region Functions

                    SyntaxKeywordCollection functionKeywords = null;
                    if (this._metainfo.Functions != null && this._metainfo.Functions.Count() > 0)
                    {
                        // The lookbehind and lookahead colour a function name only between
                        // parentheses, with optional whitespace around it.
                        functionKeywords = new SyntaxKeywordCollection()
                        {
                            ForegroundColor = Color.FromArgb(160, 82, 45),
                            SyntaxHighlightRegex = @"(?<=\()[\s]*{0}[\s]*(?=\))"
                        };
                        functionKeywords.AutocompleteRule.AutocompleteRegex = @"\(";
                        functionKeywords.AutocompleteRule.OffsetIncrement = 0;
                        // Function completion is offered only right after an expression name.
                        // Walking left from offset - 1, characters other than letters, digits, '.'
                        // and '_' are skipped until the first such character; word characters are
                        // then collected until the next other character, and the reversed run is
                        // the previous word. Example: for "[Sales].[Gross](" with offset at its
                        // end, '(' and ']' are skipped, "ssorG" is collected up to '[', and
                        // "Gross" is matched against SimpleFormText.
                        functionKeywords.AutocompleteRule.AutocompleteFilter = delegate (string text, int offset)
                         {
                             if (expressionKeywords != null)
                             {
                                 int currentOffset = offset - 1;
                                 // The sw flag marks that collecting has started; until then,
                                 // non-word characters are passed over instead of ending the scan.
                                 var sw = false;
                                 var builder = new System.Text.StringBuilder();
                                 while (currentOffset >= 0)
                                 {
                                     var currentChar = text[currentOffset];
                                     if (Char.IsLetterOrDigit(currentChar) || currentChar == '.' || currentChar == '_' || !sw)
                                     {
                                         if (Char.IsLetterOrDigit(currentChar) || currentChar == '.' || currentChar == '_')
                                         {
                                             builder.Append(currentChar);
                                             sw = true;
                                         }
                                     }
                                     else
                                     {
                                         break;
                                     }

                                     currentOffset--;
                                 }

                                 string previousWord = new string(builder.ToString().ToCharArray().Reverse().ToArray());

                                 return expressionKeywords.Any(k => k.SimpleFormText == previousWord);
                             }
                             else
                             {
                                 return false;
                             }
                         };

                        functionKeywords.CustomDrop = delegate (TextArea textArea, object data)
                        {
                            // Only FunctionNode payloads are handled; the name is inserted wrapped
                            // as "(Name)".
                            var function = ((data as DataContainer).Data as Reporting.FunctionNode);
                            if (function != null)
                            {
                                var currentPosition = textArea.Caret.Offset;
                                var text = string.Format("({0})", function.Name);
                                var keywordSegment = FindSegment(textArea.Document.Text, currentPosition, KeywordCharacters, true);

                                if (keywordSegment != null)
                                {
                                    //check inside function
                                    var functionSegment = FindSegment(textArea.Document.Text, currentPosition, FunctionCharacters, false);
                                    // A function segment longer than the keyword segment means the
                                    // caret is inside existing parentheses, so that "(...)" is
                                    // removed and the new one goes in its place.
                                    if (functionSegment != null && functionSegment.Length > keywordSegment.Length)
                                    {
                                        textArea.Document.Remove(functionSegment);
                                        currentPosition = functionSegment.Offset;
                                    }
                                    else
                                    {
                                        //add at the end
                                        currentPosition = keywordSegment.EndOffset;
                                    }
                                }

                                // Removes any function text that already follows the position, so
                                // an existing suffix is replaced. Example: with the caret on X in
                                // "[S].[X](YTD)", the keyword segment is [0,7) and there is no
                                // function segment at the caret. The position becomes 7, "(YTD)"
                                // spanning 7..12 is removed, and "(MTD)" is inserted to give
                                // "[S].[X](MTD)".
                                var textInside = FindSegment(textArea.Document.Text, currentPosition, FunctionCharacters, false);
                                if (textInside != null)
                                {
                                    textArea.Document.Remove(currentPosition, textInside.EndOffset - currentPosition);
                                }

                                // The function is inserted only when a keyword was found at the
                                // caret, so it lands next to that keyword.
                                if (keywordSegment != null)
                                {
                                    textArea.Document.Insert(currentPosition, text);
                                }
                            }
                        };

                        var imageSource = Framework.Resources.clock_16.ToBitmapImage();

                        // Removes collections from an earlier load before the new ones are added
                        // below; this happens only on this path, where functions exist.
                        this.m_formulaEditor.SyntaxKeywords.Clear();

                        // Function entries carry no SimpleFormText; they are shown and inserted as
                        // the bare name.
                        functionKeywords.AddRange((from exp in this._metainfo.Functions.OfType<Reporting.FunctionNode>()
                                                   select new CompletionData(string.Format("{0}", exp.Name))
                                                   {
                                                       Description = string.Format("{0}{1}{2}", exp.DisplayName, Environment.NewLine, exp.Description),
                                                       Content = string.Format("{0}", exp.Name),
                                                       Image = imageSource
                                                   }));

                        functionKeywords.DataObjectType = "FunctionNode";
                    }

                    // The function collection is added before the expression collection.
                    if (functionKeywords != null)
                    {
                        m_formulaEditor.SyntaxKeywords.Add(functionKeywords);
                    }

                    if (expressionKeywords != null)
                    {
                        m_formulaEditor.SyntaxKeywords.Add(expressionKeywords);
                    }

                    #endregion

                    #endregion

                    // The tree receives the same meta info the keywords were built from.
                    m_moduleTree.SetExpressions(this._metainfo.Expressions);
                    m_moduleTree.SetFunctions(this._metainfo.Functions);
                }
                else if (this.KpiNode.KpiFormulaMode == WelraTro.Reporting.KpiFormulaMode.Measures)
                {
                    // Measures mode keeps only the modules subset of the data source's meta info.
                    this._metainfo = this.Context.MetaInfoService.GetMetaInfo(this.Context.DataSource).GetSubset(MetaInfoTypes.Modules);
                    SyntaxKeywordCollection allModuleKeywords = null;
                    if (this._metainfo.Modules != null && this._metainfo.Modules.Count() > 0)
                    {
                        allModuleKeywords = new SyntaxKeywordCollection()
                        {
                            ForegroundColor = Color.Blue,
                            SyntaxHighlightRegex = @"\b{0}\b"
                        };
                        allModuleKeywords.AutocompleteRule.AutocompleteRegex = @"\w";
                        allModuleKeywords.AutocompleteRule.OffsetIncrement = -1;
                        //Custom dropping within brackets
                        allModuleKeywords.CustomDrop = delegate (TextArea textArea, object data)
                        {
                            // Same replace-or-insert drop as for expressions, but for ModuleNode
                            // payloads and without the check for function parentheses.
                            var expression = ((data as DataContainer).Data as Reporting.ModuleNode);
                            if (expression != null)
                            {
                                var replaceText = string.Format("[{0}].[{1}]", expression.Parent.Name, expression.Name);
                                var currentPosition = textArea.Caret.Offset;
                                var segment = FindSegment(textArea.Document.Text, currentPosition, KeywordCharacters, true);
                                if (segment != null)
                                {
                                    textArea.Document.Replace(segment, replaceText);
                                }
                                else
                                {
                                    textArea.Document.Insert(currentPosition, replaceText);
                                }
                            }
                        };

                        var imageSource = Framework.Resources.currency_dollar.ToBitmapImage();
                        // Keywords come from two levels down: each module's child nodes are fact
                        // sets, and each fact set's ModuleNode children become "[FactSet].[Name]"
                        // entries.
                        foreach (var moduleItem in this._metainfo.Modules)
                        {
                            foreach (var factset in ((moduleItem as Reporting.ModuleNode).Nodes))
                            {
                                allModuleKeywords.AddRange((from exp in factset.Nodes.OfType<Reporting.ModuleNode>()
                                                            select new CompletionData(string.Format("[{0}].[{1}]", factset.Name, exp.Name))
                                                            {
                                                                // The description falls back to the name when
                                                                // DisplayName is blank; unlike the listed text, the
                                                                // inserted Content has no brackets, for example
                                                                // "FactSet.Name".
                                                                Description = string.Format("{0} / {1}", factset.Name, string.IsNullOrWhiteSpace(exp.DisplayName) ? exp.Name : exp.DisplayName),
                                                                Content = string.Format("{0}.{1}", factset.Name, exp.Name),
                                                                Image = imageSource
                                                            }));
                            }
                        }

                        allModuleKeywords.DataObjectType = "ModuleNode";
                    }

                    if (allModuleKeywords != null)
                    {
                        m_formulaEditor.SyntaxKeywords.Add(allModuleKeywords);
                    }
                    // The tree shows only fact sets and nodes flagged as measures.
                    m_moduleTree.ModuleTreeFilter = (node) => node.Info.Type == WelraTro.Reporting.ModuleInfoType.FactSet || node.Info.IsMeasure;
                    m_moduleTree.SetMeta(this.Context.MetaInfoService.GetMetaInfo(this.Context.DataSource).GetSubset(MetaInfoTypes.Modules));
                }
                #endregion

                // Validates the stored KPI once on load; if a run is already in progress, no extra
                // run is queued here.
                if (!m_ValidationBackgroundWorker.IsBusy)
                {
                    m_ValidationBackgroundWorker.RunWorkerAsync(this.KpiNode);
                }
            }
        }

        /// <summary>
        /// Returns the run of word characters around offset as a segment, or null. Word characters
        /// are letters, digits and keywordCharacters, plus any character inside "[...]" when
        /// escapeWithinBrackets is set. The start and end of the run are found by scanning left and
        /// right from one start index; a run shorter than two characters gives null.
        /// </summary>
        private ICSharpCode.AvalonEdit.Document.ISegment FindSegment(string text, int offset, char[] keywordCharacters, bool escapeWithinBrackets)
        {
            int currentPos = offset;

            // The caret usually sits just after a word, so when offset is past the end of the text
            // or on a non-word character, the scan starts one character to the left. Example: for
            // "a+[Set].[X]" with offset 11, the start moves to index 10 (']').
            if (currentPos > 0)
            {
                if (text.Length - 1 < offset
                || (!Char.IsLetterOrDigit(text[currentPos]) && !keywordCharacters.Any(c => c == text[currentPos])))
                {
                    currentPos = currentPos - 1;
                }
            }

            var _segment = new WelraTro.Controls.General.AvalonEdit.Segment();

            var currentPosTmp = currentPos;

            //to the left
            for (int i = currentPos; i >= 0 && i < text.Length;)
            {
                // Continuing the example, the left scan passes back through "[Set].[X]" to index 2
                // and stops at '+', so Offset is 2.
                if (Char.IsLetterOrDigit(text[i]) || keywordCharacters.Any(c => c == text[i]) || (escapeWithinBrackets && IsSurrounded(text, i, '[', ']')))
                {
                    currentPos = i;
                    i--;
                }
                else
                {
                    break;
                }
            }
            _segment.Offset = currentPos;

            currentPos = currentPosTmp;

            //to the right
            for (int i = currentPos; i < text.Length;)
            {
                // From index 10 the right scan reaches the end of the text, so EndOffset becomes
                // 11 and the segment is "[Set].[X]".
                if (Char.IsLetterOrDigit(text[i]) || keywordCharacters.Any(c => c == text[i]) || (escapeWithinBrackets && IsSurrounded(text, i, '[', ']')))
                {
                    currentPos = i;
                    i++;
                }
                else
                {
                    break;
                }
            }


            // Equal start and end means the start character is not a word character or the run is
            // one character long; both give null. Empty text also gives null, because neither loop
            // runs.
            if (_segment.Offset != currentPos)
            {
                _segment.EndOffset = currentPos + 1;
                return _segment;
            }

            return null;
        }

        //Handy function for finding out whether the text at a specified point is surrounded by specified left and right brackets
        private static bool IsSurrounded(string text, int offset, char leftBracket, char rightBracket)
        {
            // The forward scan rejects a position when a '[' comes before any ']'; the backward
            // scan then accepts it only if the nearest bracket at or before offset is '['.
            // Example: in "[My Set]" at offset 3 (the space), the forward scan hits ']' at 7 and
            // the backward scan finds '[' at 0, so the result is true.
            for (int i = offset; i < text.Length - 1; i++)
            {
                if (text[i] == leftBracket)
                {
                    return false;
                }
                else if (text[i] == rightBracket)
                {
                    break;
                }
                else
                {
                    if (i == text.Length - 1)
                    {
                        return false;
                    }
                }
            }
            // A bracket at offset itself counts: a '[' there has already failed the forward scan
            // and a ']' fails here, so the brackets themselves are never reported as surrounded.
            for (int i = offset; i >= 0; i--)
            {
                if (text[i] == leftBracket)
                {
                    return true;
                }
                else if (text[i] == rightBracket)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Keyword runs include brackets, so "[Set].[Name]" is one word; function runs include
        /// parentheses instead, so "(Name)" is one.
        /// </summary>
        private static char[] KeywordCharacters = new char[] { '.', '_', '[', ']' };
        private static char[] FunctionCharacters = new char[] { '.', '_', '(', ')' };

        private void m_formulaEditor_TextChanged(object sender, EventArgs e)
        {
            // Validation runs on a clone so that the edited formula is not written into KpiNode.
            // If the worker is busy, this edit is validated once the current run completes.
            var tempKpiNode = (WelraTro.Reporting.KpiNode)this.KpiNode.Clone();
            tempKpiNode.Formula = m_formulaEditor.Text;

            if (!m_ValidationBackgroundWorker.IsBusy)
            {
                // Clearing the flag before starting means this run covers any edit that was
                // waiting.
                m_validationPending = false;
                m_ValidationBackgroundWorker.RunWorkerAsync(tempKpiNode);
            }
            else
            {
                m_validationPending = true;
            }
        }

        private void m_moduleTree_ManageExpressionsClicked(object sender, EventArgs e)
        {
            try
            {
                var dialog = new ExpressionsDialog(Context, this.IntegrationName);
                dialog.ShowDialog(this);

                // Reloads the keywords and the tree so changes made in the dialog show up; this
                // also resets the editor text to KpiNode.Formula.
                m_moduleTree_Load(null, null);
            }
            catch (Exception ex)
            {
                // Errors from the dialog or the reload are logged with event id 1001 and shown to
                // the user instead of propagating.
                Toolkit.EventLogger.LogError(ex.Message, 1001, ex);

                InfoBox.Show(this, ex);
            }
            finally
            {
                // Restores the default cursor on every path.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs on the worker thread and reports only through the ValidationResult property, which
        /// the completed handler reads.
        /// </summary>
        private void m_ValidationBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                WelraTro.Reporting.KpiNode kpiNode = (WelraTro.Reporting.KpiNode)e.Argument;

                MetaValidator metaValidator = new MetaValidator();

                if (string.IsNullOrWhiteSpace(kpiNode.Formula))
                {
                    // A blank formula counts as invalid with an empty message, which clears the
                    // label, and leaves KpiNode.ContainsPeriodFunction as it was.
                    ValidationResult = new KpiValidationResult() { IsValid = false, Message = string.Empty, ContainsPeriodFunction = false };
                }
                else
                {
                    // GetExpression is passed as the callback the validator uses to resolve
                    // expression references.
                    var validationResult = metaValidator.CheckKpi(kpiNode.CreateKpi(), this.GetExpression);

                    if (validationResult.IsValid)
                    {
                        ValidationResult = new KpiValidationResult() { IsValid = true, Message = string.Format(Framework.Resources.KpiIsSyntacticallyCorrect, kpiNode.Name), ContainsPeriodFunction = validationResult.ContainsPeriodFunction };
                    }
                    else
                    {
                        ValidationResult = new KpiValidationResult() { IsValid = false, Message = string.Format(Framework.Resources.ErrorInKPI, Environment.NewLine, kpiNode.Name, validationResult.Message) };
                    }

                    // Writes to the control's KpiNode, not to the clone being validated, for valid
                    // and invalid results alike; an invalid result does not set
                    // ContainsPeriodFunction.
                    this.KpiNode.ContainsPeriodFunction = this.ValidationResult.ContainsPeriodFunction;
                }
            }
            catch (Exception ex)
            {
                // Any exception reaching here becomes an invalid result that carries the
                // exception's message.
                ValidationResult = new KpiValidationResult() { IsValid = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// Looks up an expression by set and name, fetching the expression meta info again on each
        /// call, and throws when it is not found.
        /// </summary>
        private WelraTro.Reporting.Expression GetExpression(string setName, string name)
        {
            var metaInfo = Context.MetaInfoService.GetMetaInfo(Context.DataSource, MetaInfoTypes.Expressions);

            var itemNode = metaInfo.Expressions.Find(setName, name);

            var expressionNode = itemNode;

            // The null-conditional call lets a missing node fall through to the same not-found
            // exception.
            var expression = expressionNode?.CreateExpression();

            if (expression == null)
            {
                throw new Exception(string.Format("Expression with name '{0}' in Expression Set '{1}' was not found.", name, setName));
            }

            return expression;
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started the run, so the label and
        /// subscribers are updated there.
        /// </summary>
        private void m_ValidationBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_ValidationResult.Text = this.ValidationResult.Message;

            if (ContainsErrorsChanged != null)
            {
                ContainsErrorsChanged(this, new FormulaErrorChangedEventArgs(ValidationResult));
            }

            // The worker is no longer busy at this point, so calling the text-changed handler
            // starts a new run with the current editor text.
            if (m_validationPending)
            {
                m_formulaEditor_TextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shared by all six operator buttons; each inserts its own caption, set from resources,
        /// into the editor.
        /// </summary>
        private void buttonInsertChar_Click(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                this.m_formulaEditor.InsertText(button.Text);
            }
        }
    }
}
