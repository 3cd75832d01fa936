/*
 * Measures frames per second: Start runs a stopwatch, and each Update counts one frame until at
 * least a second has passed, when the count is divided by the elapsed seconds and both the count
 * and the stopwatch reset.
 */
using System;
using System.Diagnostics;

namespace ThermoAppDekstop.OpenGL
{
    internal class TFPSCounter
    {
        private Stopwatch stopwatch;
        private int frameCount;

        public DateTime LastUpdate = DateTime.Now;
        public TimeSpan Interval = TimeSpan.FromSeconds(1);

        public float CurrentFPS { get; private set; }

        public TFPSCounter()
        {
            stopwatch = new Stopwatch();
            frameCount = 0;
            CurrentFPS = 0;
        }

        public void Start()
        {
            stopwatch.Start();
        }

        /// <summary>
        /// Until Start is called the stopwatch reads 0 ms, so CurrentFPS stays 0 however often this
        /// runs.
        /// </summary>
        public void Update()
        {
            frameCount++;

            // Расчет FPS каждую секунду
            if (stopwatch.ElapsedMilliseconds >= 1000)
            {
                // The real elapsed time is used, so 90 frames over 1500 ms give 60 FPS, not 90.
                CurrentFPS = frameCount / (stopwatch.ElapsedMilliseconds / 1000.0f);
                frameCount = 0;
                stopwatch.Restart();
            }
        }
    }
}
