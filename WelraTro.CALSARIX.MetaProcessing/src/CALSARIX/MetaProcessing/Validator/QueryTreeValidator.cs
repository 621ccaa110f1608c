/*
 * Checks a query tree against a runtime meta model by running a new ValidateVisitor over the given
 * node and keeping the messages it collected. HasErrors is true as soon as any message exists;
 * messages carry no severity here.
 */
using WelraTro.Framework.Meta;
using WelraTro.Meta;
using WelraTro.CALSARIX.MetaProcessing.Validator;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.MetaProcessing.Validator
{
    public class QueryTreeValidator
    {
        private readonly List<ModelObjectMessage> _messages;
        private readonly MetaModel _runtimeModel;

        public QueryTreeValidator(MetaModel runtimeModel)
        {
            _messages = new List<ModelObjectMessage>();
            _runtimeModel = runtimeModel;
        }

        public bool HasErrors
        {
            get { return _messages.Any(); }
        }

        public IEnumerable<ModelObjectMessage> Messages
        {
            get { return _messages; }
        }

        public void Validate(QueryNode node)
        {
            var visitor = new ValidateVisitor(_runtimeModel);
            node.Accept(visitor);
            // Clearing happens only after the visit ends, so if the visit throws, the messages
            // from the previous call are left as they were.
            _messages.Clear();
            _messages.AddRange(visitor.Messages);
        }
    }
}
