// Stand-in for OpenTK.GLWpfControl, which no registry here serves. A renderer is not rebuilt: the
// control makes no OpenGL context and shows nothing; once started and loaded it raises Ready once,
// then Render with the time since the last frame on every WPF frame, so the app's drawing code runs.
using System;
using System.Windows;
using System.Windows.Media;

namespace OpenTK.Wpf
{
    public class GLWpfControlSettings
    {
        public int MajorVersion { get; set; } = 3;
        public int MinorVersion { get; set; } = 3;
    }

    public class GLWpfControl : FrameworkElement
    {
        private bool isReady;
        private TimeSpan lastFrame;

        public event Action Ready;
        public event Action<TimeSpan> Render;

        public void Start(GLWpfControlSettings settings)
        {
            Loaded += (sender, e) => CompositionTarget.Rendering += OnRendering;
            Unloaded += (sender, e) => CompositionTarget.Rendering -= OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            var now = ((RenderingEventArgs)e).RenderingTime;
            if (!isReady)
            {
                isReady = true;
                lastFrame = now;
                Ready?.Invoke();
            }
            Render?.Invoke(now - lastFrame);
            lastFrame = now;
        }
    }
}
