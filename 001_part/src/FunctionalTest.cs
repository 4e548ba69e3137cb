/*
 * Parses a test's condition text and its optional requirement text into FunctionalExpression
 * trees, and runs them against event data. exec evaluates only while the test is Pending. A
 * failing requirement defers the test, and a passing expression completes it. A failing expression
 * completes it only when IsFailFirstExec is set. Entering Passed or Failed stamps the time and
 * raises the static completion event once for each change.
 */
using System;
using System.Collections.Generic;

public class FunctionalTest
{
    #region White Box
    FunctionalExpression m_expression;
    FunctionalExpression m_requirement;
    TestState m_test_state = TestState.Invalid;
    #endregion

    #region Constructors
    public FunctionalTest(int unique_id, string raw_event, string raw_expression, string raw_requirements, bool is_fail_first_exec = false)
    {
        TestState = TestState.Invalid;

        ID = unique_id;
        RawEvent = raw_event;
        RawExpression = raw_expression;
        RawRequirements = raw_requirements;
        IsFailFirstExec = is_fail_first_exec;

        // A non-positive ID leaves the test Invalid without parsing.
        if (ID <= 0)
            return;

        m_expression = parse(raw_expression);
        // An empty or blank requirement parses to null, which means the test has no requirement.
        m_requirement = parse(raw_requirements);
        // A requirement that is given but does not parse leaves the test Invalid.
        if (m_requirement == null && raw_requirements.Trim().Length > 0)
            return;

        if (m_expression == null || m_expression.TestState == TestState.Invalid)
            return;

        if (m_requirement != null && m_requirement.TestState == TestState.Invalid)
            return;

        TestState = TestState.Pending;
    }
    #endregion

    #region Events
    public static event Action<FunctionalTest> on_functional_test_complete_event;
    #endregion

    #region Accessors/Mutators
    public string RawEvent { get; private set; }
    public string RawExpression { get; private set; }
    public string RawRequirements { get; private set; }
    public double TimeStamp { get; private set; }
    public int ID { get; private set; }
    public bool IsFailFirstExec { get; private set; }
    public TestState TestState
    {
        get { return m_test_state; }
        private set
        {
            // Assigning the same state again returns here, so the completion event fires only on
            // an actual change.
            if (m_test_state == value)
                return;

            m_test_state = value;

            if (m_test_state != TestState.Passed && m_test_state != TestState.Failed)
                return;

            // TimeStamp records when the test reached Passed or Failed; Pending and Invalid leave
            // it unchanged.
            TimeStamp = Main.CurrentTime;

            if (on_functional_test_complete_event != null)
                on_functional_test_complete_event(this);
        }
    }
    #endregion

    #region Public Methods
    public void exec(Dictionary<string, object> data = null)
    {
        if (TestState != TestState.Pending)
            return;

        if (m_requirement != null)
        {
            m_requirement.exec(data);
            // A failed requirement keeps the test Pending, so it is tried again on the next exec.
            if (m_requirement.TestState == TestState.Failed)
                return;
        }

        if (m_expression == null)
        {
            TestState = TestState.Failed;
            return;
        }

        m_expression.exec(data);
        // A failed expression without IsFailFirstExec leaves the test Pending, so a later event
        // can still pass it.
        if (m_expression.TestState == TestState.Passed)
            TestState = TestState.Passed;
        else if (m_expression.TestState == TestState.Failed && IsFailFirstExec)
            TestState = TestState.Failed;
    }
    #endregion

    #region Functional Expression Parsing
    static OperatorType get_operator_type(string raw_operator)
    {
        if (string.IsNullOrEmpty(raw_operator))
            return OperatorType.Invalid;

        switch (raw_operator)
        {
            case "==":
                return OperatorType.Equals;
            case ">":
                return OperatorType.GreaterThan;
            case ">=":
                return OperatorType.GreaterThanEqual;
            case "<":
                return OperatorType.LessThan;
            case "<=":
                return OperatorType.LessThanEqual;
            case "!=":
                return OperatorType.NotEquals;
            case "||":
                return OperatorType.Or;
            case "&&":
                return OperatorType.And;
        }

        return OperatorType.Invalid;
    }
    FunctionalExpression parse(string raw)
    {
        raw = raw.Trim();

        // Tokens must be separated by single spaces, because extract_operator and build_expression
        // split on one space. Any double space rejects the text.
        if (raw.Contains("  "))
            return null;

        FunctionalExpression expression_left = null;
        FunctionalExpression expression_temp = null;
        FunctionalExpression expression_right = null;
        OperatorType operator_type = OperatorType.Invalid;

        // When leaves are combined, each must be wrapped in parentheses, because an
        // unparenthesized piece runs to the end of the string. For "(a == 1) && (b == 2) || (c ==
        // 3)", the first pass builds a && b, reads ||, and then recurses on "(c == 3)", which
        // gives (a && b) || c.
        while (raw.Length > 0)
        {
            if (expression_temp == null)
            {
                string expression_string = extract_expression(raw, out raw);
                if (expression_string == null)
                    return null;
                if (expression_string.StartsWith("("))
                    expression_temp = parse(expression_string);
                else
                    expression_temp = build_expression(expression_string);
            }
            else if (operator_type == OperatorType.Invalid)
            {
                operator_type = extract_operator(raw, out raw);
                if (operator_type == OperatorType.Invalid)
                    return null;
            }
            else
            {
                string expression_string = extract_expression(raw, out raw);
                if (expression_string == null)
                    return null;
                if (expression_string.StartsWith("("))
                    expression_right = parse(expression_string);
                else
                    expression_right = build_expression(expression_string);
            }

            if (expression_temp == null || expression_right == null || operator_type == OperatorType.Invalid)
                continue;

            expression_left = new FunctionalExpression(ID, expression_temp, expression_right, operator_type);
            operator_type = OperatorType.Invalid;
            expression_right = null;
            expression_temp = null;

            if (raw.Length == 0)
                return expression_left;

            operator_type = extract_operator(raw, out raw);
            if (operator_type == OperatorType.Invalid)
                return null;

            // The remaining text is parsed as one subtree, so "(A) && (B) || (C) && (D)" yields (A
            // && B) || (C && D).
            return new FunctionalExpression(ID, expression_left, parse(raw), operator_type);
        }

        // Reached when the text holds a single operand, possibly wrapped in parentheses, or when
        // it is empty, in which case null is returned.
        return expression_temp;
    }
    string extract_expression(string raw, out string remaining)
    {
        raw = raw.Trim();

        remaining = string.Empty;
        // Without a leading parenthesis, the whole text is one leaf and nothing remains.
        if (!raw.StartsWith("("))
            return raw;

        int par_depth = 0;
        // The depth count finds the matching closing parenthesis. For "(a == 1) && (b == 2)", i
        // stops at 7, so this returns "a == 1" and leaves " && (b == 2)".
        for (int i = 0; i < raw.Length; i++)
        {
            char raw_char = raw[i];

            if (raw_char == '(')
                par_depth++;
            else if (raw_char == ')' && --par_depth == 0)
            {
                remaining = raw.Substring(i + 1);
                return raw.Substring(1, i - 1);
            }
        }

        // Unbalanced parentheses return null, which rejects the whole expression.
        return null;
    }
    OperatorType extract_operator(string raw, out string remaining)
    {
        raw = raw.Trim();

        remaining = raw;

        int space_count = raw.IndexOf(" ");
        // An operator must be followed by a space and more text, so a trailing operator with
        // nothing after it is Invalid.
        if (space_count == -1)
            return OperatorType.Invalid;

        remaining = raw.Substring(space_count + 1);

        return get_operator_type(raw.Substring(0, space_count));
    }
    FunctionalExpression build_expression(string raw)
    {
        raw.Trim();

        // A leaf has the form "lhs operator rhs". The first two single spaces split it, and
        // everything after the operator is the right operand, so "Gold >= 100" gives Gold,
        // GreaterThanEqual and 100.
        int space_count = raw.IndexOf(" ");
        if (space_count == -1)
            return null;

        string lhs = raw.Substring(0, space_count);
        raw = raw.Substring(space_count + 1);

        if (string.IsNullOrEmpty(lhs))
            return null;

        space_count = raw.IndexOf(" ");
        if (space_count == -1)
            return null;

        string raw_operator = raw.Substring(0, space_count);
        raw = raw.Substring(space_count + 1);

        OperatorType operator_type = get_operator_type(raw_operator);
        if (operator_type == OperatorType.Invalid)
            return null;

        string rhs = raw;
        if (string.IsNullOrEmpty(rhs))
            return null;

        return new FunctionalExpression(ID, RawEvent, lhs, rhs, operator_type);
    }
    #endregion
}
