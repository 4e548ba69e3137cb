/*
 * Counts frames in Update and, about every 0.2 seconds of real time, turns the count into an FPS
 * sample, folds it into a running average and records the lowest average seen. Awake sets where
 * the first interval starts.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
    private const int MIN_SAMPLE_COUNT_FOR_LOWEST = 10;

    public float FPS {
        get { return (this.m_fps); }
    }
    public float AverageFPS {
        get { return (this.m_current_avg_fps); }
    }
    public float LowestFPS {
        get { return (this.m_lowest_fps); }
    }
    
    private int   m_count;

    private int   m_frames;
    private float m_update_interval = 0.2f;
    private float m_last_interval;
    private float m_fps;

    private float m_current_avg_fps;
    private float m_lowest_fps = float.MaxValue;
    
    private void Update() {
        ++this.m_frames;
        var current_clock = Time.realtimeSinceStartup;
        if (current_clock > this.m_last_interval + this.m_update_interval) {
            this.m_fps = (this.m_frames) / (current_clock - this.m_last_interval);
            this.m_last_interval = current_clock;
            this.m_frames = 0;
            // Running mean: if the average is 60 after one sample, a second sample of 30 gives 60
            // + (30 - 60) / 2 = 45.
            this.m_current_avg_fps = this.m_current_avg_fps + (this.m_fps - this.m_current_avg_fps) / ++this.m_count;
            // LowestFPS stays at float.MaxValue until the tenth sample.
            if (this.m_count >= MIN_SAMPLE_COUNT_FOR_LOWEST && this.m_current_avg_fps < this.m_lowest_fps) {
                this.m_lowest_fps = this.m_current_avg_fps;
            }
        }
    }

    private void Awake() {
        this.m_last_interval = Time.realtimeSinceStartup;
    }
}
