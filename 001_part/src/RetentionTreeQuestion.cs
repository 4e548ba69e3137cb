/*
 * Reads a churn condition that names a statistic, an optional lineage and a threshold, and reports
 * whether that statistic is at or below the threshold. When parsing fails, fields stay Invalid or
 * null, and the check then returns false instead of throwing.
 */
using System;
using System.Globalization;

public class RetentionTreeQuestion
{
    const string STATISTICS_PREFIX = "StatisticType.";
    const string LINEAGE_PREFIX = "LineageType.";
    #region White Box
    string m_raw_statistic_to_querey;
    string m_raw_lineage_to_query;
    string m_raw_value_to_check_against;
    double? m_direct_value;

    StatisticType m_statistic_type = StatisticType.Invalid;
    LineageType m_lineage_type = LineageType.Invalid;
    #endregion
    #region Constructors

    RetentionTreeQuestion() { }

    public RetentionTreeQuestion(string raw_input_string)
    {


        string trimmed_inut_string = raw_input_string.TrimStart('i', 'f', ' ');

        //if StatisticType.victories,LineageType.Human_Player<=5
        string[] parts = trimmed_inut_string.Split(',','=',':');
        // Splitting on ',', '=' and ':' must give exactly four pieces. Piece 0 is the statistic,
        // piece 1 is the lineage with a trailing '<' removed, piece 2 is the threshold, and piece
        // 3 is not read.
        if (parts.Length != 4)
            return; //Not valid formatting string

        m_raw_statistic_to_querey = parts[0];
        m_raw_lineage_to_query = parts[1].TrimEnd('<');
        trimmed_inut_string = m_raw_statistic_to_querey.Replace(STATISTICS_PREFIX, string.Empty);
        if (!string.IsNullOrEmpty(trimmed_inut_string))
        {
            try
            {
                // Enum.Parse here is case-sensitive, and an unknown name leaves
                // StatisticType.Invalid, which disables the question.
                m_statistic_type = (StatisticType)Enum.Parse(typeof(StatisticType), trimmed_inut_string);
            }
            catch (Exception)
            {
            }
        }
        trimmed_inut_string = m_raw_lineage_to_query.Replace(LINEAGE_PREFIX, string.Empty);
        if (!string.IsNullOrEmpty(trimmed_inut_string))
        {
            try
            {
                // An unknown or empty lineage leaves LineageType.Invalid, and the global statistic
                // is then used instead.
                m_lineage_type = (LineageType)Enum.Parse(typeof(LineageType), trimmed_inut_string);
            }
            catch (Exception)
            {
            }
        }

        //Value to check against in if-case
        m_raw_value_to_check_against = parts[2];
        double val = 0;
        // Unreadable text leaves val at 0, so it acts as a threshold of 0. A negative threshold
        // leaves m_direct_value null, and the question then always returns false.
        double.TryParse(m_raw_value_to_check_against, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val);

        if (val >= 0)
            m_direct_value = val;

    }
    #endregion
    #region Public Helper Methods

    public void print()
    {
    }

    #endregion

    #region Public Methods
    public bool is_player_likely_to_churn() {

        //If the stat is not valid, return false
        if(m_statistic_type == StatisticType.Invalid || m_direct_value == null)
            return false;

        //Get the stat
        bool is_statistic_supported_per_lineage = false;
        // The test is inclusive: with a threshold of 5, a statistic of 3 or of 5 gives true and 6
        // gives false.
        if(m_lineage_type != LineageType.Invalid)
            is_statistic_supported_per_lineage = Statistics.get_statistic(m_lineage_type, m_statistic_type) <= m_direct_value;
        else
            is_statistic_supported_per_lineage = Statistics.get_statistic(m_statistic_type) <= m_direct_value;
            
        //Check if its less than threshold

        return is_statistic_supported_per_lineage;
    }
    #endregion
}
