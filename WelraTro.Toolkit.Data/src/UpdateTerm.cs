/*
 * One assignment in an UPDATE: a field name fixed at construction and a settable expression value,
 * null when omitted.
 */
namespace WelraTro.Toolkit.Data
{
	public class UpdateTerm : BaseTerm
	{

		public UpdateTerm(string fieldName, SqlExpression val = null)
		{
			this.fieldName = fieldName;
			Value = val;
		}

		private string fieldName;

		/// <summary>
		/// Имя поля
		/// </summary>
		public string FieldName
		{
			get{return fieldName;}
		}

		/// <summary>
		/// Значение поля
		/// </summary>
		public SqlExpression Value
		{
			get;
			set;
		}
    }
}
