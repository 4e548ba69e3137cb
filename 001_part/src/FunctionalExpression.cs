/*
 * Evaluates one node of a test's condition tree. A leaf compares two FunctionalQuery operands with
 * one operator, and an inner node joins two child expressions with And or Or. Each constructor
 * leaves the state Invalid unless its inputs check out, and sets it to Pending otherwise. exec
 * recomputes the state from the given event data on every call, and it runs both children before
 * combining their results, so an inner node reflects the latest data.
 */
using System.Collections.Generic;

public class FunctionalExpression
{
    #region White Box
    FunctionalExpression m_expression_lhs;
    FunctionalExpression m_expression_rhs;

    FunctionalQuery m_query_lhs;
    FunctionalQuery m_query_rhs;

    int FunctionalTestID;

    OperatorType m_operator_type = OperatorType.Invalid;
    TestState m_test_state = TestState.Invalid;
    #endregion

    #region Constructors
    public FunctionalExpression(int functional_test_id, string raw_event, string lhs, string rhs, OperatorType operator_type)
    {
        FunctionalTestID = functional_test_id;

        if (operator_type == OperatorType.Invalid)
            return;

        m_query_lhs = new FunctionalQuery(FunctionalTestID, raw_event, lhs);
        m_query_rhs = new FunctionalQuery(FunctionalTestID, raw_event, rhs);

        if (!m_query_lhs.IsValid || m_query_lhs.QueryType == QueryType.Invalid)
            return;

        if (!m_query_rhs.IsValid || m_query_rhs.QueryType == QueryType.Invalid)
            return;

        // The types are matched in both directions so that an integer literal on either side takes
        // the Int type of the other side. For example, "Level == 5" with an Int Level ends with
        // both sides Int, while "5.5" against an Int stays Double, and the check below then leaves
        // this expression Invalid.
        m_query_lhs.match_type(m_query_rhs);
        m_query_rhs.match_type(m_query_lhs);
        if (m_query_lhs.QueryType != m_query_rhs.QueryType)
            return;


        m_operator_type = operator_type;
        m_test_state = TestState.Pending;
    }

    public FunctionalExpression(int functional_test_id, FunctionalExpression lhs, FunctionalExpression rhs, OperatorType operator_type)
    {
        FunctionalTestID = functional_test_id;

        if (operator_type == OperatorType.Invalid)
            return;

        if (lhs == null)
            return;

        if (rhs == null)
            return;

        m_expression_lhs = lhs;
        m_expression_rhs = rhs;

        m_operator_type = operator_type;
        m_test_state = TestState.Pending;
    }
    #endregion

    #region Accessors/Mutators
    public TestState TestState { get { return m_test_state; } }

    #endregion

    #region Public Methods
    public void exec(Dictionary<string, object> data = null)
    {
        if (m_test_state == TestState.Invalid)
            return;

        if (m_query_lhs != null && m_query_rhs != null)
        {
            // When its operands cannot be read from the data, a leaf becomes Failed rather than
            // Invalid, because FunctionalQuery.exec returns false in that case.
            m_test_state = m_query_lhs.exec(m_query_rhs, m_operator_type, data) ? TestState.Passed : TestState.Failed;
        }
        else if (m_expression_lhs != null || m_expression_lhs != null)
        {
            m_expression_lhs.exec(data);
            m_expression_rhs.exec(data);

            // Any operator other than And or Or leaves the state as it was.
            switch (m_operator_type)
            {
                case OperatorType.And:
                    m_test_state = (m_expression_lhs.TestState == TestState.Passed && m_expression_rhs.TestState == TestState.Passed) ? TestState.Passed : TestState.Failed;
                    break;
                case OperatorType.Or:
                    m_test_state = (m_expression_lhs.TestState == TestState.Passed || m_expression_rhs.TestState == TestState.Passed) ? TestState.Passed : TestState.Failed;
                    break;
            }
        }
        else
            m_test_state = TestState.Invalid;
    }
    #endregion
}
