/*
 * Loops a choreography: enabling starts a coroutine that waits a random time between the min and
 * max delays and then plays it, and the shared Bezier options' finish event starts the next
 * delayed round.
 */
using System.Collections;
using UnityEngine;



public class AnimBase : MonoBehaviour
{
    [SerializeField]protected Choreography m_choreography;
    [SerializeField][Range(1f, 10f)]private float m_delay_min = 1f;
    [SerializeField][Range(1f, 10f)]private float m_delay_max = 1f;
    private BezierPath.Options m_bezier_options = new BezierPath.Options();


    protected virtual void play()
    {
        m_bezier_options.reset();
        m_bezier_options.OnFinishedEvent += on_bezier_finished;
        m_choreography.play(m_bezier_options);
    }


    private IEnumerator play_coroutine()
    {
        // Random.Range on floats includes both ends, so equal min and max give a fixed delay.
        yield return new WaitForSeconds(Random.Range(m_delay_min, m_delay_max));
        play();
    }


    private void on_bezier_finished()
    {
        StartCoroutine(play_coroutine());
    }


    private void OnEnable()
    {
        StartCoroutine(play_coroutine());
    }
}
