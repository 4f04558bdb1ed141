/*
 * Reports whether the COM port opened after settings were applied, and raises a static callback
 * when OK is clicked so the subscriber can react.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorveVel
{
    /// <summary>
    /// UC_Setting_Confirm_Dialog.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Setting_Confirm_Dialog : UserControl
    {
        public delegate void UC_Setting_Confirm_DialogCloseEvent();
        /// <summary>
        /// Static, so every instance of this control shares one subscriber list; it stays null
        /// until something subscribes.
        /// </summary>
        public static UC_Setting_Confirm_DialogCloseEvent mUC_Setting_Confirm_DialogCloseEvent;

        public UC_Setting_Confirm_Dialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call overwrites the status text, so the latest reported port state is what shows.
        /// </summary>
        public void NotifySerialPort(bool IsOpen)
        {
            if (IsOpen)
            {
                TB_SerialPortStatus.Text = "Settings applied. The COM port is open.";
            }
            else
            {
                TB_SerialPortStatus.Text = "Settings applied. The COM port is not open.";
            }
        }

        private void BT_OK_Click(object sender, RoutedEventArgs e)
        {
            // If nothing has subscribed, the field is null and the click does nothing.
            if (mUC_Setting_Confirm_DialogCloseEvent != null)
            {
                mUC_Setting_Confirm_DialogCloseEvent();
            }
        }
    }
}
