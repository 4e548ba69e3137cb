/*
 * Switches on the single display that matches the given percentile and switches the other two off.
 * Any other percentile value hides all three.
 */
using UnityEngine;

public class WidgetTournamentPercentile : MonoBehaviour 
{
  [SerializeField] private GameObject m_display_top_one;
  [SerializeField] private GameObject m_display_top_two;
  [SerializeField] private GameObject m_display_top_three;

  public void populate(Percentile percentile)
  {
    NGUITools.SetActive(m_display_top_one,    percentile == Percentile.TopOne);
    NGUITools.SetActive(m_display_top_two,    percentile == Percentile.TopTwo);
    NGUITools.SetActive(m_display_top_three,  percentile == Percentile.TopThree);
  }
}
