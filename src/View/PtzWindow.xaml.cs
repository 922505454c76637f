using System.Windows;
using System.Windows.Input;
using FenneDex.ViewModel;

namespace FenneDex.View
{
    public partial class PtzWindow : Window
    {
        public PtzWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The buttons run their move on press; releasing one stops the move.
        /// </summary>
        private void PanTilt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((PtzWindowViewModel)DataContext).PanTiltStopCommand.Execute(null);
        }

        private void Zoom_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((PtzWindowViewModel)DataContext).ZoomStopCommand.Execute(null);
        }
    }
}
