/*
 * Backs a serial-port settings page that also takes a wind-speed alarm threshold. The host fills
 * the port menu through ShowComportMenu. Each drop-down menu stores the chosen item's Header and
 * TabIndex on the parent menu, and Apply turns those TabIndex values into Parity, StopBits and a
 * unit. Apply then raises the static apply delegates and opens a confirmation popup. The popup
 * closes when the shared dialog's close event fires, which this page subscribes to only while it
 * is loaded. Cancel hides its own button again and raises the static cancel delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO.Ports;
using static DorveVel.MainWindow;

namespace DorveVel
{
    /// <summary>
    /// Page_RS232_Config.xaml 的互動邏輯
    /// </summary>
    public partial class Page_RS232_Config : Page
    {
        /// <summary>
        /// Static, so every page instance raises the same subscribers. The sender passed is the
        /// port menu, whose Header holds the chosen port name.
        /// </summary>
        public delegate void RS232_Config_ApplyEvent(MenuItem sender, int baudrate, StopBits stopbit, Parity parity, RoutedEventArgs e);
        public static RS232_Config_ApplyEvent mRS232_Config_ApplyEvent;

        public delegate void RS232_Config_CancelEvent();
        public static RS232_Config_CancelEvent mRS232_Config_CancelEvent;

        public delegate void RS232_AlarmConfig_ApplyEvent(WindSpeedUnit mWindSpeedUnit, double Threshold);
        public static RS232_AlarmConfig_ApplyEvent mRS232_AlarmConfig_ApplyEvent;

        public void SetMenuComPort(SerialPort serialPort)
        {
            Menu_ComPort.Header = serialPort.PortName;            
        }
        /// <summary>
        /// Hides Cancel, and Apply shows it again only when the serial port is open, so Cancel is
        /// offered only after a successful apply.
        /// </summary>
        public void SerialPortErr()
        {
            BT_Config_Cancel.Visibility = Visibility.Hidden;
        }
        public void ShowComportMenu(string[] ports)
        {
            // Clearing the Header leaves no port selected, so Apply skips the port apply event
            // until the user clicks a port.
            Menu_ComPort.Items.Clear();
            Menu_ComPort.Header = null;

            List<string> comportList = new List<string>();
            foreach (string port in ports)
            {
                // Names are compared upper-cased, so "com3" and "COM3" collapse into one "COM3"
                // entry.
                if (!comportList.Contains(port.ToUpper()))
                {
                    comportList.Add(port.ToUpper());
                }
            }
            ports = comportList.ToArray();

            foreach (string port in ports)
            {
                Console.WriteLine(port);
                // Names are kept in order, and a name not starting with "COM" is skipped.
                if (!port.ToUpper().StartsWith("COM"))
                {
                    continue;
                }
                MenuItem menuItem = new MenuItem();
                menuItem.Click += new RoutedEventHandler(ComPortMenu_Onclick);
                menuItem.Header = port;
                Menu_ComPort.Items.Add(menuItem);
            }
        }

        public Page_RS232_Config()
        {
            InitializeComponent();
        }

        private void Page_RS232_Config_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with the unsubscribe in Unloaded, so a page that has left the tree stops
            // closing the popup.
            UC_Setting_Confirm_Dialog.mUC_Setting_Confirm_DialogCloseEvent += Bridarix_Setting_Confirm_DialogCloseEvent;
        }

        private void Page_RS232_Config_Unloaded(object sender, RoutedEventArgs e)
        {
            UC_Setting_Confirm_Dialog.mUC_Setting_Confirm_DialogCloseEvent -= Bridarix_Setting_Confirm_DialogCloseEvent;
        }

        private void Bridarix_Setting_Confirm_DialogCloseEvent()
        {
            PopSetingConfigDialog.IsOpen = false;
        }

        private void BT_Config_Apply_Click(object sender, RoutedEventArgs e)
        {
            Parity mParity = Parity.None;
            StopBits mStopBits = StopBits.One;
            WindSpeedUnit mWindSpeedUnit = WindSpeedUnit.kmhr;

            // TabIndex holds the position of the chosen item, copied over by Menu_Parity_Click,
            // not tab order. An index outside 0 to 4 keeps Parity.None.
            switch (Menu_Parity.TabIndex)
            {
                case 0:
                    mParity = Parity.None;
                    break;
                case 1:
                    mParity = Parity.Odd;
                    break;
                case 2:
                    mParity = Parity.Even;
                    break;
                case 3:
                    mParity = Parity.Mark;
                    break;
                case 4:
                    mParity = Parity.Space;
                    break;
                default:
                    break;
            }

            // Any index other than 0 or 1 keeps StopBits.One.
            switch (Menu_StopBits.TabIndex)
            {
                case 0:
                    mStopBits = StopBits.One;
                    break;
                case 1:
                    mStopBits = StopBits.Two;
                    break;                    
                default:
                    break;
            }

            // The baud-rate Header must hold digits, because Convert.ToInt32 throws on any other
            // text.
            if (Menu_ComPort.Header != null && mRS232_Config_ApplyEvent != null)
            {
                mRS232_Config_ApplyEvent(Menu_ComPort, Convert.ToInt32(Menu_BaudRate.Header.ToString()), mStopBits, mParity, e);
            }

            // Text that is not a number, such as an empty box, reads as 0, the box's starting value.
            double Threshold = 0;
            double.TryParse(TB_Threshold.Text, out Threshold);
            // The entered number is divided by a factor for the chosen unit. For example, "36"
            // with index 0 gives 10 and unit ms. Index 1, or an unknown index, sends the number
            // unchanged as kmhr.
            switch (Menu_Unit.TabIndex)
            {
                case 0:
                    mWindSpeedUnit = WindSpeedUnit.ms;
                    Threshold = Threshold / 3.6f;
                    break;
                case 1:
                    mWindSpeedUnit = WindSpeedUnit.kmhr;
                    break;
                case 2:
                    mWindSpeedUnit = WindSpeedUnit.mph;
                    Threshold = Threshold / 1.609344f;
                    break;
                case 3:
                    mWindSpeedUnit = WindSpeedUnit.knots;
                    Threshold = Threshold / 1.852f;
                    break;
                case 4:
                    mWindSpeedUnit = WindSpeedUnit.fts;
                    Threshold = Threshold / 1.09728f;
                    break;
                default:
                    break;
            }

            // Raised even when no port is selected, so the alarm settings apply on their own.
            if (mRS232_AlarmConfig_ApplyEvent != null)
            {
                mRS232_AlarmConfig_ApplyEvent(mWindSpeedUnit, Threshold);
            }

            // The popup opens before the dialog learns the port state, and Cancel is shown only
            // when a port object exists and reports open.
            PopSetingConfigDialog.IsOpen = true;

            if (MainWindow._serialPort != null)
            {
                UC_Setting_Confirm_Dialog.NotifySerialPort(MainWindow._serialPort.IsOpen);

                if (MainWindow._serialPort.IsOpen)
                {
                    BT_Config_Cancel.Visibility = Visibility.Visible;
                }
            }
            else
            {
                UC_Setting_Confirm_Dialog.NotifySerialPort(false);
            }
        }

        private void TB_Threshold_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only top-row and keypad digits, Delete, Backspace and the Left/Right arrows pass.
            // Minus, a decimal point and Tab are swallowed, so the box holds only whole
            // non-negative numbers.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) ||
                (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || 
                    e.Key == Key.Delete || e.Key == Key.Back ||  
                    e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void Parameter_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 限制只可輸入數字
            int outNumber = 0;

            // The checks see the text without the selection, which a typed digit replaces. The box
            // itself is left as it is, so its caret stays put and rejected input deletes nothing.
            int selectionStart = ((TextBox)sender).SelectionStart;
            int selectionLength = ((TextBox)sender).SelectionLength;
            string text = ((TextBox)sender).Text.Remove(selectionStart, selectionLength); 

            // Input is rejected when the existing text plus the new text does not parse as an int.
            if (int.TryParse(text + e.Text, out outNumber) == false)
                e.Handled = true;
            else
            {
                // At most 8 characters may already remain, so the box holds up to 9 digits. For
                // example, "12345678" plus "9" is accepted, but a ninth existing digit blocks any
                // further one.
                if (text.Length <= 8)
                {
                    // Accepts only input whose value is a single digit, 0 to 9.
                    if (Convert.ToInt32(e.Text) > 9)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    if (text.Length > 8)
                        e.Handled = true;
                }
            }
        }

        private void ComPortMenu_Onclick(object sender, RoutedEventArgs e)
        {
            MenuItem selectedMenuItem = (MenuItem)sender;
            // The chosen name becomes the Header, which Apply both tests for null and sends
            // through the port menu.
            Menu_ComPort.Header = selectedMenuItem.Header.ToString();
        }

        private void Menu_BaudRate_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectedMenuItem = (MenuItem)sender;
            Menu_BaudRate.Header = selectedMenuItem.Header.ToString();
            // TabIndex is copied so the parent menu remembers which item was chosen. Apply reads
            // only the Header for the baud rate.
            Menu_BaudRate.TabIndex = selectedMenuItem.TabIndex;
        }

        private void Menu_StopBits_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectedMenuItem = (MenuItem)sender;
            Menu_StopBits.Header = selectedMenuItem.Header.ToString();
            // Apply maps 0 to One and 1 to Two.
            Menu_StopBits.TabIndex = selectedMenuItem.TabIndex;
        }

        private void Menu_Parity_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectedMenuItem = (MenuItem)sender;
            Menu_Parity.Header = selectedMenuItem.Header.ToString();
            Menu_Parity.TabIndex = selectedMenuItem.TabIndex;
        }

        private void Menu_Unit_Click(object sender, RoutedEventArgs e)
        {
            MenuItem selectedMenuItem = (MenuItem)sender;
            Menu_Unit.Header = selectedMenuItem.Header.ToString();
            // Apply maps 0 to 4 to ms, kmhr, mph, knots and fts, dividing the threshold for every
            // unit except kmhr.
            Menu_Unit.TabIndex = selectedMenuItem.TabIndex;
        }

        private void BT_Config_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The button is hidden before the cancel subscribers run.
            SerialPortErr();
            if(mRS232_Config_CancelEvent != null)
            {
                mRS232_Config_CancelEvent();
            }
        }
    }
}
