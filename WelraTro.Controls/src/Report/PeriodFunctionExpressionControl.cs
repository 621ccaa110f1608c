/*
 * Edits a period-function condition through two combo boxes: one for the function and one for the
 * period parameter. UpdateUI parses ExpressionInfo.Condition into the two selections. Any change
 * of selection rebuilds the condition with ExpressionTokens.GetPeriodFunctionToken and refreshes
 * the tooltips. Dropping "FunctionNode" data on the control selects that function.
 */
using System;
using System.Linq;

using WelraTro.Toolkit;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Framework;

namespace WelraTro.Controls.Report
{
	public partial class PeriodFunctionExpressionControl : ExpressionControl
	{
		private readonly string[] _parameters;
		private readonly ItemNodeCollection _functions;

		public PeriodFunctionExpressionControl(ExpressionInfo info, ItemNodeCollection functions, string[] parameters)
			: base(info)
		{
			InitializeComponent();
			_headerIcon.Image = Resources.clock_16;

			DeleteButton.Appearance.Image = Resources.Img_cross_16;
			DeleteButton.Click += (s, e) => OnDeleteClicked();
			_functions = functions;
			_parameters = parameters;

			ParametersList.DisplayMember = "Name";
			ParametersList.ValueMember = "Value";
			// The first entry, "<Current period>", has an empty value. Parameters are listed with
			// an "@" prefix but stored as their bare names, so "Year" shows as "@Year" with value
			// "Year".
			ParametersList.DataSource =
				new[] { new NameValueItem("<Current period>", string.Empty) }
				.Union(parameters.Select(p => new NameValueItem("@" + p, p))).ToArray();

			FunctionsList.DisplayMember = "Name";
			FunctionsList.ValueMember = "Value";

			FunctionsList.DataSource = functions.OfType<FunctionNode>().Select(f => new NameValueItem(f.GetDisplayName(), f.Name)).ToArray();

			// Runs before the change handlers are attached, so the initial selections do not
			// rewrite the condition.
			UpdateUI(true);

			ParametersList.SelectedValueChanged += FunctionsList_SelectedValueChanged;
			FunctionsList.SelectedValueChanged += FunctionsList_SelectedValueChanged;
		}


		public override void UpdateUI(bool isFirst)
		{
			string parameterName, func;
			bool periodFunctionValid = ExpressionTokens.GetPeriodFunction(ExpressionInfo.Condition, out func, out parameterName);

			// When the condition cannot be parsed, the selections and tooltips are left unchanged.
			if (periodFunctionValid)
			{
				FunctionsList.SelectedValue = func;
				// A parameter name not among the known parameters falls back to the empty value,
				// which selects "<Current period>".
				ParametersList.SelectedValue = _parameters.Any(p => p == parameterName) ? parameterName : string.Empty;
				SetToolTip();
			}
		}

		private void SetToolTip()
		{
			string text = ExpressionInfo.Condition;
			ToolTip.SetToolTip(this, text);
			ToolTip.SetToolTip(this.Label, text);
			ToolTip.SetToolTip(this.FunctionsList, text);
		}

		private void FunctionsList_SelectedValueChanged(object sender, EventArgs e)
		{
			string cond = (string)FunctionsList.SelectedValue;
			string param = (string)ParametersList.SelectedValue;
			string periodFuncToken = ExpressionTokens.GetPeriodFunctionToken(cond, param);
			ExpressionInfo.Condition = periodFuncToken;
			SetToolTip();
		}

		private void PeriodFunctionExpressionControl_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent("FunctionNode"))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
			}
		}

		private void PeriodFunctionExpressionControl_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent("FunctionNode"))
			{
				FunctionNode functionNode = (FunctionNode)e.Data.GetData("FunctionNode");

				// Setting the selection raises SelectedValueChanged, which rewrites the condition.
				FunctionsList.SelectedValue = functionNode.Name;
			}
		}
	}
}
