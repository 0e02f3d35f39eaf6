using System.Windows;
using MidaNo;

namespace AlveTro
{
    public class WindowPosition
    {
        private readonly Window _window;

        public WindowPosition(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// Puts the window in the corner of the primary screen's working area next to the taskbar:
        /// the working area starts past the screen's edge on the taskbar's side. Screen pixels are
        /// divided by the scaling factor to give WPF units.
        /// </summary>
        public void setStartingPosition()
        {
            var screen = System.Windows.Forms.Screen.PrimaryScreen;
            var workingArea = screen.WorkingArea;
            var scalingFactor = DeviceDisplay.ScalingFactor;

            _window.WindowStartupLocation = WindowStartupLocation.Manual;
            _window.Left = workingArea.Left > screen.Bounds.Left
                ? workingArea.Left / scalingFactor
                : workingArea.Right / scalingFactor - _window.Width;
            _window.Top = workingArea.Top > screen.Bounds.Top
                ? workingArea.Top / scalingFactor
                : workingArea.Bottom / scalingFactor - _window.Height;
        }
    }
}
