/*
 * Converts a flat sequence of RQL conditions into one nested predicate tree. Each condition may
 * carry a logical operator linking it to the one before and may open or close a parenthesis.
 * ParseConditions runs a shunting-yard pass that leaves the conditions' query nodes and the
 * operators in postfix order in _tokenQueue, holding pending operators and "(" markers on
 * _tokenStack. EvalConditions then folds that queue on the same stack into And, Or and Not nodes.
 * Both collections are instance state shared by these steps and are cleared after each call.
 */
using System.Collections.Generic;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting.Rql;

namespace WelraTro.CALSARIX.MetaProcessing
{
    public class ConditionListConverter
    {
        public QueryNodePredicateExpression HandleConditionList(IEnumerable<RqlConditionBase> conditions, IRqlStatementVisitor visitor)
        {
            
            // Stored first because ParseConditions converts each condition through this visitor.
            _visitor = visitor;
            
            ParseConditions(conditions);
            
            EvalConditions();

            // The item left on the stack is the whole expression; an empty condition list leaves
            // the stack empty, so null is returned.
            QueryNodePredicateExpression node = null;
            if(_tokenStack.Count > 0)
                node = _tokenStack.Pop() as QueryNodePredicateExpression;

            // Resets the shared state so a later call on the same instance starts empty.
            _tokenStack.Clear();
            _tokenQueue.Clear();
            return node;
        }

        private void EvalConditions()
        {
            // Nodes are pushed and each operator combines the top entries; conditions A, then B
            // marked And, give the queue A, B, And, which becomes And(A, B).
            while (_tokenQueue.Count != 0)
            {
                var token = _tokenQueue.Dequeue();
                if (token is QueryNode)
                {
                    _tokenStack.Push(token);
                    continue;
                }

                var logicalOperator = (RqlLogicalOperator) token;
                if (_tokenStack.Count >= 2)
                {
                    // The later operand comes off first, so op2 is the right-hand side and op1 the
                    // left.
                    var op2 = (QueryNodePredicateExpression) _tokenStack.Pop();
                    var op1 = (QueryNodePredicateExpression) _tokenStack.Pop();
                    // Operators are tested as bit flags: a Not bit negates only the right operand,
                    // so B marked And plus Not after A gives And(A, Not(B)), and any operator
                    // without the And bit becomes Or.
                    if ((logicalOperator & RqlLogicalOperator.Not) != 0)
                    {
                        op2 = new QueryNodeNotExpression(op2, true);
                    }

                    QueryNodePredicateExpression expression;
                    expression = new QueryNodeAndOrExpression(op1, op2,
                        (logicalOperator & RqlLogicalOperator.And) != 0 ? RqlLogicalOperator.And.ToString() : RqlLogicalOperator.Or.ToString());
                    _tokenStack.Push(expression);
                }
                else if (_tokenStack.Count >= 1 && logicalOperator == RqlLogicalOperator.Not)
                {
                    var op2 = (QueryNodePredicateExpression) _tokenStack.Pop();
                    op2 = new QueryNodeNotExpression(op2, true);
                    _tokenStack.Push(op2);
                }
                else
                    throw new System.ApplicationException("Error in OperationSwitch");
            }
        }

        private readonly Stack<object> _tokenStack = new Stack<object>();
        private readonly Queue<object> _tokenQueue = new Queue<object>();
        
        private void ParseConditions(IEnumerable<RqlConditionBase> conditions)
        {
            foreach(var condition in conditions)
            {

                // The operator links this condition to the previous one, so it is handled before
                // this condition's node or "(" marker enters the stack or queue.
                if (condition.LogicalOperator != RqlLogicalOperator.None)
                {
                    OperatorHandler(condition.LogicalOperator);
                }

                if (condition.Parenthesis == RqlParenthesis.Left)
                {
                    _tokenStack.Push("(");

                }
                _tokenQueue.Enqueue(condition.Accept(_visitor));

                // Closing after the node is queued puts this condition inside the group.
                if (condition.Parenthesis == RqlParenthesis.Right)
                {
                    ParantesisHandler();
                }
            }

            // Operators still pending after the last condition go to the queue, completing the
            // postfix order.
            while (_tokenStack.Count > 0)
            {
                _tokenQueue.Enqueue(_tokenStack.Pop());
            }
        }

        /// <summary>
        /// Moves operators from the stack to the queue until the nearest "(" marker, which is
        /// discarded.
        /// </summary>
        private void ParantesisHandler()
        {
            while (_tokenStack.Count != 0)
            {
                var token = _tokenStack.Pop();
                if (token as string == "(")
                {
                    return;
                }
                else
                {
                    _tokenQueue.Enqueue(token);
                }
            }
        }

        private void OperatorHandler(RqlLogicalOperator op)
        {
            // Pushing directly on an empty stack also means OrderOfOp always finds an entry to
            // Peek.
            if (_tokenStack.Count == 0)
            {
                _tokenStack.Push(op);
                return;
            }


            OrderOfOp(op);
        }

        private void OrderOfOp(RqlLogicalOperator op)
        {
            var running = false;

            while (!running || _tokenStack.Count == 0)
            {
                var topToken = _tokenStack.Peek();

                if (topToken is string)
                {
                    _tokenStack.Push(op);
                    running = true;
                    continue;
                }

                var operator2 = (RqlLogicalOperator) topToken;

                // Precedence follows enum values: op is pushed above a top operator of equal or
                // greater value, otherwise that operator is output first and the next one is
                // checked.
                if (op <= operator2)
                {
                    _tokenStack.Push(op);
                    running = true;
                    continue;
                }

                _tokenQueue.Enqueue(_tokenStack.Pop());

                // Once every operator is output, op goes onto the empty stack and the loop ends.
                if (_tokenStack.Count == 0)
                {
                    _tokenStack.Push(op);
                    running = true;
                }
            }
        }
        private IRqlStatementVisitor _visitor;
    }
}
