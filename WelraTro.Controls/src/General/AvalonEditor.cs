/*
 * Hosts an AvalonEdit WPF text editor inside a WinForms user control and adds keyword
 * highlighting, autocompletion and drag-and-drop, all driven by the SyntaxKeywords list. When the
 * control loads, a highlighting definition is read from a resource and one rule is added for each
 * keyword in each collection. Each typed character is checked against every collection's
 * autocomplete rule to open a completion window of that collection's keywords. Dragged data is
 * accepted only if its format equals some collection's DataObjectType, and that collection's drop
 * callback does the insertion.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.CodeCompletion;

using MessageBox = System.Windows.Forms.MessageBox;

using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.General
{
	public partial class AvalonEditor : UserControl
	{
		/// <summary>
		/// Holds the open completion window, or null when none is open; the Closed handler sets it
		/// back to null so a new window can open.
		/// </summary>
		private CompletionWindow _completionWindow;
		private readonly TextEditor _textEditor;

		/// <summary>
		/// Handlers are attached straight to the inner editor's event, so they run on edits made in
		/// the hosted editor.
		/// </summary>
		public event EventHandler TextChanged
		{
			add { _textEditor.TextChanged += value; }
			remove { _textEditor.TextChanged -= value; }
		}

		public override string Text
		{
			get { return _textEditor.Text; }
			set { _textEditor.Text = value; }
		}

		/// <summary>
		/// Hidden from the designer's property grid. Collections must be added before the Load
		/// event, because highlighting rules are built only then.
		/// </summary>
		[Browsable(false)]
		public List<SyntaxKeywordCollection> SyntaxKeywords { get; } = new List<SyntaxKeywordCollection>();

		public AvalonEditor()
		{
			InitializeComponent();
			_textEditor = new TextEditor
			{
				FontFamily = new System.Windows.Media.FontFamily("Calibri"),
				FontSize = 14f
			};
			_textEditor.TextArea.TextEntered += textEditor_TextArea_TextEntered;
			_textEditor.TextArea.Drop += TextArea_Drop;
			_textEditor.TextArea.DragOver += TextArea_DragOver;
			_textEditor.TextArea.DragEnter += TextArea_DragEnter;
			_textEditor.TextArea.GiveFeedback += TextArea_GiveFeedback;
			_textEditor.TextArea.QueryContinueDrag += TextArea_QueryContinueDrag;
			// Turns off AvalonEdit's own text dragging but keeps AllowDrop, so external drops
			// still reach the handlers below.
			_textEditor.TextArea.Options.EnableTextDragDrop = false;
			_textEditor.TextArea.AllowDrop = true;
			m_avalonElementHost.Child = _textEditor;
		}

		private void AvalonKPIEditor_Load(object sender, System.EventArgs e)
		{
			// Runs on Load rather than in the constructor, so keywords added after construction
			// still get highlighting rules.
			LoadSyntaxHighlighting(_textEditor);
		}
		private void LoadSyntaxHighlighting(TextEditor editor)
		{
			using (System.IO.StringReader sr = new System.IO.StringReader(WelraTro.Framework.Resources.AvalonEditKPI))
			{
				using (System.Xml.XmlReader xR = System.Xml.XmlReader.Create(sr))
				{
					// Replaces any previous definition with a fresh one, so the keyword rules
					// below are appended to a clean main rule set.
					editor.SyntaxHighlighting =
						ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(xR,
							ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
				}
			}

			foreach (SyntaxKeywordCollection keywordCollection in SyntaxKeywords)
			{
				foreach (CompletionData keyword in keywordCollection)
				{
					// One rule per keyword: a collection of 5 keywords adds 5 rules, each sharing
					// that collection's colours and font settings.
					ICSharpCode.AvalonEdit.Highlighting.HighlightingRule rule =
				new ICSharpCode.AvalonEdit.Highlighting.HighlightingRule { Color = new ICSharpCode.AvalonEdit.Highlighting.HighlightingColor() };

					System.Drawing.Color foreground = keywordCollection.ForegroundColor;
					rule.Color.Foreground = new CustomizedBrush(keywordCollection.ForegroundColor);

					System.Drawing.Color background = keywordCollection.BackgroundColor;
					rule.Color.Background = new CustomizedBrush(keywordCollection.BackgroundColor);

					if (keywordCollection.FontWeight != null)
						rule.Color.FontWeight = keywordCollection.FontWeight.Value;

					if (keywordCollection.FontStyle != null)
						rule.Color.FontStyle = keywordCollection.FontStyle;

					// SyntaxHighlightRegex is a format string whose {0} receives the keyword; the
					// keyword is escaped so its characters are matched literally.
					rule.Regex = new System.Text.RegularExpressions.Regex(
						string.Format(
							keywordCollection.SyntaxHighlightRegex,
							System.Text.RegularExpressions.Regex.Escape(keyword.Text)));

					// Rules are appended after those loaded from the resource definition.
					editor.SyntaxHighlighting.MainRuleSet.Rules.Add(rule);
				}
			}
		}

		/// <summary>
		/// Opens a completion window when a single typed character matches a collection's
		/// AutocompleteRegex. If that collection has a filter, the filter must also accept the
		/// document text and caret offset.
		/// </summary>
		private void textEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
		{
			foreach (SyntaxKeywordCollection keywordCollection in SyntaxKeywords)
			{
				// Because the window must be null, only the first collection that qualifies opens
				// a window; later collections are skipped while it stays open.
				if (_completionWindow == null &&
					e.Text.Length == 1 &&
					keywordCollection.AutocompleteRule.AutocompleteRegex != null &&
					System.Text.RegularExpressions.Regex.IsMatch(e.Text, keywordCollection.AutocompleteRule.AutocompleteRegex))
				{
					if (keywordCollection.AutocompleteRule.AutocompleteFilter != null)
					{
						TextArea textArea = (TextArea)sender;
						string kpiText = textArea.Document.Text;

						if (!keywordCollection.AutocompleteRule.AutocompleteFilter(kpiText, textArea.Caret.Offset))
							continue;
					}

					_completionWindow = new CompletionWindow(_textEditor.TextArea) { Width = 400 };
					// Shifts where the completion window takes its start, so the matched text can
					// include characters next to the caret.
					_completionWindow.StartOffset += keywordCollection.AutocompleteRule.OffsetIncrement;
					IList<ICompletionData> data = _completionWindow.CompletionList.CompletionData;

					foreach (CompletionData item in keywordCollection)
					{
						data.Add(item);
					}
					_completionWindow.Show();
					_completionWindow.Closed += (a, c) => _completionWindow = null;
				}
			}

			// Hides the window when filtering has left no items and shows it again once items
			// reappear.
			if (_completionWindow != null)
			{
				if (!_completionWindow.CompletionList.ListBox.HasItems)
				{
					_completionWindow.Hide();
				}
				else
				{
					_completionWindow.Show();
				}
			}
		}

		/// <summary>
		/// Escape cancels the drag, releasing the left button drops, and otherwise the drag
		/// continues.
		/// </summary>
		private void TextArea_QueryContinueDrag(object sender, System.Windows.QueryContinueDragEventArgs e)
		{
			if (e.EscapePressed)
			{
				e.Action = System.Windows.DragAction.Cancel;
			}
			else if ((e.KeyStates & DragDropKeyStates.LeftMouseButton) != DragDropKeyStates.LeftMouseButton)
			{
				e.Action = System.Windows.DragAction.Drop;
			}
			else
			{
				e.Action = System.Windows.DragAction.Continue;
			}
			e.Handled = true;
		}

		private void TextArea_GiveFeedback(object sender, System.Windows.GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = true;
			e.Handled = true;
		}

		/// <summary>
		/// Sets the effect for any entering data without checking its format; DragOver then narrows
		/// it by format.
		/// </summary>
		private void TextArea_DragEnter(object sender, System.Windows.DragEventArgs e)
		{
			e.Effects = GetEffect(e);
			_textEditor.TextArea.Caret.Show();
		}

		/// <summary>
		/// Moves the caret to the document position under the mouse and allows Copy only where text
		/// may be inserted. For example, AllowedEffects Copy|Move gives Copy, while Move alone
		/// gives None.
		/// </summary>
		private System.Windows.DragDropEffects GetEffect(System.Windows.DragEventArgs e)
		{
			e.Handled = true;

			int offset = GetOffsetFromMousePosition(
				e.GetPosition(_textEditor.TextArea.TextView),
				out int visualColumn);

			if (offset >= 0)
			{
				_textEditor.TextArea.Caret.Position = new TextViewPosition(_textEditor.TextArea.Document.GetLocation(offset), visualColumn);
				_textEditor.TextArea.Caret.DesiredXPos = double.NaN;

				if (_textEditor.TextArea.ReadOnlySectionProvider.CanInsert(offset))
				{
					return e.AllowedEffects & System.Windows.DragDropEffects.Copy;
				}
			}

			return System.Windows.DragDropEffects.None;
		}

		/// <summary>
		/// Accepts only data whose format matches some collection's DataObjectType; other data gets
		/// None.
		/// </summary>
		private void TextArea_DragOver(object sender, System.Windows.DragEventArgs e)
		{
			foreach (SyntaxKeywordCollection keywordCollection in SyntaxKeywords)
			{
				if (e.Data.GetDataPresent(keywordCollection.DataObjectType))
				{
					e.Effects = GetEffect(e);
					return;
				}
			}

			e.Effects = System.Windows.DragDropEffects.None;
			e.Handled = true;
		}

		/// <summary>
		/// Maps a point in the text view to a document offset, or -1 when no visual line is found.
		/// </summary>
		private int GetOffsetFromMousePosition(Point positionRelativeToTextView, out int visualColumn)
		{
			visualColumn = 0;

			TextView textView = _textEditor.TextArea.TextView;
			Point pos = positionRelativeToTextView;

			// Clamps Y to the visible area before adding the scroll offset. With ActualHeight 200,
			// a Y of 250 becomes 200. A scroll offset of 100 then gives 300, and a DocumentHeight
			// of 280 clamps it to 279.99, which still lies on the last line.
			if (pos.Y < 0)
				pos.Y = 0;

			if (pos.Y > textView.ActualHeight)
				pos.Y = textView.ActualHeight;

			pos += textView.ScrollOffset;
			if (pos.Y > textView.DocumentHeight)
				pos.Y = textView.DocumentHeight - 0.01;

			VisualLine line = textView.GetVisualLineFromVisualTop(pos.Y);
			if (line != null)
			{
				visualColumn = line.GetVisualColumn(pos, _textEditor.TextArea.Selection.EnableVirtualSpace);
				int documentOffset = line.GetRelativeOffset(visualColumn);
				return documentOffset + line.FirstDocumentLine.Offset;
			}

			return -1;
		}

		private void TextArea_Drop(object sender, System.Windows.DragEventArgs e)
		{
			// The first collection whose DataObjectType is present handles the drop; the loop then
			// stops.
			UIHelper.FailSafeMethod(delegate
			{
				foreach (SyntaxKeywordCollection keywordCollection in SyntaxKeywords)
				{
					if (e.Data.GetDataPresent(keywordCollection.DataObjectType))
					{
						keywordCollection.HandleDrop(_textEditor.TextArea, e.Data.GetData(keywordCollection.DataObjectType));
						e.Handled = true;
						_textEditor.TextArea.Focus();
						break;
					}
				}
			});
		}

		public void InsertText(string text)
		{
			int offset = _textEditor.TextArea.Caret.Offset;
			string content = _textEditor.Text;

			_textEditor.Text = content.Insert(offset, text);

			_textEditor.TextArea.Caret.Offset = offset + 1;

			_textEditor.Focus();
		}
	}

	public class SyntaxKeywordCollection : List<CompletionData>
	{
		public System.Drawing.Color BackgroundColor { get; set; }
		public System.Windows.FontStyle? FontStyle { get; set; }
		public System.Windows.FontWeight? FontWeight { get; set; }
		public System.Drawing.Color ForegroundColor { get; set; }
		public string SyntaxHighlightRegex { get; set; }
		public AutocompleteRule AutocompleteRule { get; set; }
		public CustomDropDelegate CustomDrop { get; set; }
		public string DataObjectType { get; set; }

		public SyntaxKeywordCollection()
		{
			AutocompleteRule = new AutocompleteRule();
		}

		/// <summary>
		/// Does nothing when no CustomDrop callback is set, though the drop is still marked
		/// handled.
		/// </summary>
		public void HandleDrop(TextArea textArea, object data)
		{
			if (CustomDrop != null)
			{
				CustomDrop(textArea, data);
			}
		}
	}

	/// <summary>
	/// AutocompleteRegex is tested against a single typed character, OffsetIncrement is added to
	/// the completion window's start offset, and AutocompleteFilter receives the whole document
	/// text and the caret offset.
	/// </summary>
	public class AutocompleteRule
	{
		public string AutocompleteRegex { get; set; }
		public int OffsetIncrement { get; set; }
		public AutocompleteFilterDelegate AutocompleteFilter { get; set; }
	}
}
