/*
 * Hosts the monitor, RS-232 configuration and about pages in one frame and drives a serial sensor
 * link. When the configuration page's settings are applied, the chosen COM port is opened,
 * QS12_START is written and a 5-second timer starts; each tick writes QS12_START again if no
 * complete line arrived since the previous tick. Received bytes are split into lines on a worker
 * thread, parsed into a 2-by-10 string grid and handed to the monitor page through the dispatcher.
 * Cancel and the close button write QS12_STOP first, and a window-message hook refreshes the port
 * list as devices come and go.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace DorveVel
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region "Definition"
        //Page
        Page_RS232_Config mPage_RS232_Config = new Page_RS232_Config();
        /// <summary>
        /// Each page is created once with the window, so switching between them through the menu
        /// shows the same instance and keeps its state instead of building a new page.
        /// </summary>
        PageMainWindows mPageMainWindows = new PageMainWindows();
        Page_AboutDialog mPage_AboutDialog = new Page_AboutDialog();

        //Read QS12 
        public const int WM_DEVICECHANGE = 0x219;
        /// <summary>
        /// Of these notification codes, DeviceChanged compares wParam with DBT_DEVICEARRIVAL,
        /// DBT_DEVICEREMOVECOMPLETE and DBT_DEVNODES_CHANGED.
        /// </summary>
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_CONFIGCHANGECANCELED = 0x0019;
        public const int DBT_CONFIGCHANGED = 0x0018;
        public const int DBT_CUSTOMEVENT = 0x8006;
        public const int DBT_DEVICEQUERYREMOVE = 0x8001;
        public const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const int DBT_DEVICEREMOVEPENDING = 0x8003;
        public const int DBT_DEVICETYPESPECIFIC = 0x8005;
        public const int DBT_DEVNODES_CHANGED = 0x0007;
        public const int DBT_QUERYCHANGECONFIG = 0x0017;
        public const int DBT_USERDEFINED = 0xFFFF;

        /// <summary>
        /// Declared as uint because 0x80000000 is one past int.MaxValue and does not fit a signed
        /// 32-bit constant.
        /// </summary>
        public const uint GENERIC_READ = 0x80000000u;
        public const int GENERIC_WRITE = 0x40000000;

        public const int FILE_SHARE_READ = 0x1;
        public const int FILE_SHARE_WRITE = 0x2;
        public const int IOCTL_STORAGE_EJECT_MEDIA = 0x2D4808;
        //////////////////////////////////////////////////////
        public Channel_Stat mChannel_Stat = Channel_Stat.CH1;
        /// <summary>
        /// Set to 2 once Bridarix_RS232_Config_ApplyEvent has opened a port; _timer_Tick only
        /// resends QS12_START, and OnCloseButtonClick only writes QS12_STOP, while it holds 2.
        /// </summary>
        private int CloseAndPelsaLiaReturnFlag = 0;


        /// <summary>
        /// Arrives with a threshold from the configuration page's alarm apply event and is passed
        /// on with it to the monitor page.
        /// </summary>
        public enum WindSpeedUnit
        {
            ms = 0,
            kmhr = 1,
            mph = 2,
            knots = 3,
            fts = 4,
        }
        public WindSpeedUnit mWindSpeedUnit = WindSpeedUnit.kmhr;
        /// <summary>
        /// Set by the CHMenu1, CHMenu2 and CHMenu3 items and pushed to the monitor page, which
        /// receives CH1 when the window loads.
        /// </summary>
        public enum Channel_Stat
        {
            CH1 = 0 ,
            CH2 = 1,
            CH1_CH2 = 2,
        }
        private enum UPD_Stat
        {
            RUN = 0,
            Stop = 1,
        }
        private UPD_Stat mUPD_Stat = UPD_Stat.Stop;
        /// <summary>
        /// Static, so it is shared by every MainWindow; it is null until a port is applied and null
        /// again after Cancel, and each apply replaces it with a new SerialPort.
        /// </summary>
        public static SerialPort _serialPort;
        /// <summary>
        /// Snapshot of port names, read again on device-change messages and handed to the
        /// configuration page's port menu.
        /// </summary>
        public string[] ports = SerialPort.GetPortNames();
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so _timer_Tick can touch window state without
        /// marshalling.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Registered as a window-message hook in Window_Loaded. It returns IntPtr.Zero and leaves
        /// handled false, so normal message processing continues. Arrival and removal both rebuild
        /// the port menu; DBT_DEVNODES_CHANGED does so only when a port object exists but is not
        /// open, and then also reports a serial error through the configuration page.
        /// </summary>
        private IntPtr DeviceChanged(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        {
                            ports = SerialPort.GetPortNames();
                            mPage_RS232_Config.ShowComportMenu(ports);
                            break;
                        }

                    case DBT_DEVICEREMOVECOMPLETE:
                        {
                            ports = SerialPort.GetPortNames();
                            mPage_RS232_Config.ShowComportMenu(ports);
                            break;
                        }
                    case DBT_DEVNODES_CHANGED:
                        {
                            if (_serialPort != null && !_serialPort.IsOpen)
                            {
                                ports = SerialPort.GetPortNames();
                                mPage_RS232_Config.ShowComportMenu(ports);
                                mPage_RS232_Config.SerialPortErr();
                            }
                            break;
                        }
                }
            }
            return IntPtr.Zero;
        }
        private void OnWindowInitialized(object sender, EventArgs e)
        {
        }
        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles only between Normal and Maximized; a call while minimized changes nothing.
        /// </summary>
        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // With no stream started, or no open port, the window closes at once. Otherwise an open
            // port is stopped first. Close raises the closing event, which shuts the application
            // down.
            if (CloseAndPelsaLiaReturnFlag != 2)
            {
                Close();
                return;
            }

            if (_serialPort == null)
            {
                Close();
                return;
            }
            else
            {
                if (!_serialPort.IsOpen)
                {
                    Close();
                    return;
                }
            }

            // Both buffers are discarded before QS12_STOP is written and the timer is stopped,
            // then the UI thread sleeps one second before Close; the port itself is not closed
            // here, the closing event ends the application.
            if (_serialPort != null)
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                    _serialPort.Write(QS12_STOP, 0, QS12_STOP.Length);
                    _timer.Stop();
                }
                System.Threading.Thread.Sleep(1000);
                this.Dispatcher.Invoke(new Action(() => { Close(); }));
            }


        }

        /// <summary>
        /// Exactly one of the two buttons is visible; any state other than Maximized, minimized
        /// included, shows the Maximize button.
        /// </summary>
        private void RefreshMaximizeRestoreButton()
        {
            if (WindowState == WindowState.Maximized)
            {
                MaximizeButton.Visibility = Visibility.Collapsed;
                RestoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                MaximizeButton.Visibility = Visibility.Visible;
                RestoreButton.Visibility = Visibility.Collapsed;
            }
        }

        private void WindowStateChangedHandler(object sender, EventArgs e)
        {
            RefreshMaximizeRestoreButton();
        }

        #endregion

        public MainWindow()
        {
            #region "Initial Component"
            InitializeComponent();
            // Runs before the window is shown so popup menus open with the standard alignment from
            // the start.
            DisableSystemMenuAlignment();

            MainFrame.Content = mPageMainWindows;
            MainFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;

            Rect workarea = SystemParameters.WorkArea;
            // The window may grow 10 units taller than the work area.
            this.MaxHeight = workarea.Height + 10;


            #endregion
            // Height starts at 70% of the work area and width keeps the 1156:818 ratio, then both
            // are clamped between the Min sizes and the Width and Height set from XAML. With a
            // 1040-high work area: height 728, width 1156 × 728 / 818 ≈ 1028.8, before clamping.
            double newHeight = (workarea.Height * 0.70);
            double newWidth = (1156 * (newHeight / 818));

            //Min Weight and Height
            if (newHeight < this.MinHeight)
            {
                newHeight = this.MinHeight;
            }

            if (newWidth < this.MinWidth)
            {
                newWidth = this.MinWidth;
            }

            //Max Weight and Height
            if (newHeight > this.Height)
            {
                newHeight = this.Height;
            }

            if (newWidth > this.Width)
            {
                newWidth = this.Width;
            }

            this.Height = newHeight;
            this.Width = newWidth;


            // The tick handler is attached here, but the timer only starts once a port opens in
            // Bridarix_RS232_Config_ApplyEvent.
            _timer.Interval = TimeSpan.FromMilliseconds(5000);
            _timer.Tick += _timer_Tick;
        }

        /// <summary>
        /// OnDataReceived sets IsDatatransmit on each accepted 20-value line and every tick clears
        /// it, so a tick that finds it false means no accepted line in the last 5 seconds; then, if
        /// the port is open, buffers are discarded and QS12_START is written again. Example: lines
        /// at 1 s and 3 s let the 5 s tick pass; silence until 10 s triggers a resend.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            if (CloseAndPelsaLiaReturnFlag == 2)
            {
                if (!IsDatatransmit)
                {
                    if (_serialPort != null && _serialPort.IsOpen)
                    {
                        _serialPort.DiscardInBuffer();
                        _serialPort.DiscardOutBuffer();
                        _serialPort.Write(QS12_START, 0, QS12_START.Length);
                    }
                }
            }
            IsDatatransmit = false;
        }


        /// <summary>
        /// Closing the main window always shuts the whole application down.
        /// </summary>
        private void WindowsClosingEvent(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// The events subscribed here are static on UC_AboutDialog and Page_RS232_Config, which is
        /// why Window_Unloaded removes the same handlers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, this.OnCloseWindow));
            UC_AboutDialog.mUC_AboutDialogCloseEvent += Bridarix_AboutDialogCloseEvent;
            Page_RS232_Config.mRS232_Config_ApplyEvent += Bridarix_RS232_Config_ApplyEvent;
            Page_RS232_Config.mRS232_Config_CancelEvent += Bridarix_RS232_Config_CancelEvent;
            Page_RS232_Config.mRS232_AlarmConfig_ApplyEvent += Bridarix_AlarmConfig_ApplyEvent;

            // Called after our window's visual tree is generated and before the window is displayed  
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source?.AddHook(DeviceChanged);
            mPage_RS232_Config.ShowComportMenu(ports);

            // Marks MainMenu1 with a red BottomLine to match the monitor page the constructor put
            // in the frame.
            MenuItem mi = (MenuItem)this.FindName("MainMenu1");
            Border br = (Border)mi.Template.FindName("BottomLine", mi);
            br.BorderBrush = Brushes.Red;

            mPageMainWindows.ChannelNotificationEvent(mChannel_Stat);
        }

        /// <summary>
        /// Removing the handlers keeps the static events from holding a reference to this window
        /// after it unloads.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            UC_AboutDialog.mUC_AboutDialogCloseEvent -= Bridarix_AboutDialogCloseEvent;

            Page_RS232_Config.mRS232_Config_ApplyEvent -= Bridarix_RS232_Config_ApplyEvent;
            Page_RS232_Config.mRS232_Config_CancelEvent -= Bridarix_RS232_Config_CancelEvent;
            Page_RS232_Config.mRS232_AlarmConfig_ApplyEvent -= Bridarix_AlarmConfig_ApplyEvent;
        }
        /// <summary>
        /// Acts only on an open port: writes QS12_STOP, stops the resend timer, waits 500 ms, then
        /// closes, disposes and clears the port. A port object that exists but is closed is left in
        /// place.
        /// </summary>
        private void Bridarix_RS232_Config_CancelEvent()
        {
            if (_serialPort != null)
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                    _serialPort.Write(QS12_STOP, 0, QS12_STOP.Length);
                    _timer.Stop();

                    System.Threading.Thread.Sleep(500);
                    _serialPort.Close();
                    _serialPort.Dispose();

                    _serialPort = null;
                }
            }
        }

        /// <summary>
        /// Last threshold received from the alarm configuration, kept with mWindSpeedUnit.
        /// </summary>
        public double AlarmValue = 0;
        private void Bridarix_AlarmConfig_ApplyEvent(WindSpeedUnit mWindSpeedUnit, double Threshold)
        {
            this.mWindSpeedUnit = mWindSpeedUnit;
            AlarmValue = Threshold;
            mPageMainWindows.AlarmEnableValueNotification(mWindSpeedUnit, Threshold);
        }

        /// <summary>
        /// QS12_STOP is written on cancel and on close, QS12_START on apply and on timer ticks
        /// without data.
        /// </summary>
        private byte[] QS12_STOP = { 0x51, 0x53, 0x31, 0x32, 0x2D, 0x53, 0x54, 0x4F, 0x50, 0x0D, 0x0A };
        private byte[] QS12_START = { 0x51, 0x53, 0x31, 0x32, 0x2D, 0x53, 0x54, 0x41, 0x52, 0x54, 0x0D, 0x0A };

        /// <summary>
        /// Any previous port is closed and disposed first, so at most one SerialPort is held. The
        /// new one takes its name from the chosen menu item; only a name beginning with "com", in
        /// any case, is configured and opened, with 8 data bits. Open failures from I/O or access
        /// errors are written to the console.
        /// </summary>
        private void Bridarix_RS232_Config_ApplyEvent(MenuItem item, int baudrate, StopBits stopbit, Parity parity, System.Windows.RoutedEventArgs e)
        {
            if (_serialPort != null)
            {
                _serialPort.Close();
                _serialPort.Dispose();
                _serialPort = null;
            }

            _serialPort = new SerialPort(item.Header.ToString());
            if (_serialPort.PortName.ToLower().StartsWith("com"))
            {
                _serialPort.BaudRate = baudrate;
                _serialPort.Parity = parity;
                _serialPort.DataBits = 8;
                _serialPort.StopBits = stopbit;

                // Removing before adding keeps OnDataReceived attached exactly once to this port.
                _serialPort.DataReceived -= new SerialDataReceivedEventHandler(OnDataReceived);
                _serialPort.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);

                try
                {
                    if (!_serialPort.IsOpen)
                    {
                        _serialPort.Open();
                    }
                }
                catch (System.IO.IOException ex)
                {
                    Console.WriteLine(ex.Message);
                    _serialPort.Dispose();
                }
                catch (UnauthorizedAccessException uaex)
                {
                    Console.WriteLine(uaex.Message);
                    _serialPort.Dispose();

                }

                if (_serialPort.IsOpen)
                {
                    // Clears the grid and the line state, so a partial line left from an earlier
                    // port is not joined to the first bytes from this one.
                    Array.Clear(SensorQS12Obj, 0, SensorQS12Obj.Length);
                    Array.Clear(TempBuffer, 0, TempBuffer.Length);
                    Array.Clear(buffer, 0, buffer.Length);
                    BufferLen = 0;

                    // Stale input and output are dropped before QS12_START, so the first line
                    // parsed comes after the start command.
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                    _serialPort.ReadExisting();

                    _serialPort.Write(QS12_START, 0, QS12_START.Length);

                    CloseAndPelsaLiaReturnFlag = 2;
                    if (!_timer.IsEnabled)
                    {
                        _timer.Start();
                    }
                }
            }
        }
        /// <summary>
        /// Closes the about popup if it is open; otherwise nothing changes.
        /// </summary>
        private void Bridarix_AboutDialogCloseEvent()
        {
            if (PopAboutDialog.IsOpen)
            {
                PopAboutDialog.IsOpen = false;
            }

        }

        /// <summary>
        /// The CloseWindowCommand binding shuts down directly, skipping the stop write done by
        /// OnCloseButtonClick.
        /// </summary>
        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        private void Main_MenuBar_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = e.Source as MenuItem;
            // A top-level item clears the underline on all three before the switch, and its case
            // sets its own again. A submenu item leaves the underline on the page shown.
            if (mitem.Name.StartsWith("MainMenu"))
            {
                for (int index = 1; index <= 3; index++)
                {
                    MenuItem mi = (MenuItem)this.FindName("MainMenu" + index);
                    Border br = (Border)mi.Template.FindName("BottomLine", mi);
                    br.BorderBrush = null;
                }
            }

            // MainMenu1 and MainMenu2 swap the frame's page, MainMenu3 only moves the underline,
            // and the help items show the about page or open a web address with the shell. On
            // MainMenu2 an open port is passed to the configuration page so its menu reflects the
            // port in use; the CHMenu items store the channel and notify the monitor page.
            switch (mitem.Name)
            {
                case "MainMenu1":
                    {
                        MainFrame.Content = mPageMainWindows;
                        MainFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                        Border br = (Border)mitem.Template.FindName("BottomLine", mitem);
                        br.BorderBrush = Brushes.Red;
                        break;
                    }
                case "MainMenu2":
                    {
                        MainFrame.Content = mPage_RS232_Config;
                        MainFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;

                        if(_serialPort != null && _serialPort.IsOpen)
                        {
                            mPage_RS232_Config.SetMenuComPort(_serialPort);
                        }
                        Border br = (Border)mitem.Template.FindName("BottomLine", mitem);
                        br.BorderBrush = Brushes.Red;
                        break;
                    }
                case "MainMenu3":
                    {
                        Border br = (Border)mitem.Template.FindName("BottomLine", mitem);
                        br.BorderBrush = Brushes.Red;
                        break;
                    }
                case "HelpItem1":
                    {
                        mPage_AboutDialog.Show();
                        break;
                    }
                case "HelpItem2":
                    {
                        System.Diagnostics.Process.Start("https://www.vendor.example");
                        break;
                    }
                case "HelpItem3":
                    {
                        System.Diagnostics.Process.Start("https://support.vendor.example/");
                        break;
                    }

                case "CHMenu1": //CH1
                    {
                        mChannel_Stat = Channel_Stat.CH1;
                        mPageMainWindows.ChannelNotificationEvent(mChannel_Stat);
                        break;
                    }
                case "CHMenu2": //CH2
                    {
                        mChannel_Stat = Channel_Stat.CH2;
                        mPageMainWindows.ChannelNotificationEvent(mChannel_Stat);
                        break;
                    }
                case "CHMenu3": //CH1/CH2
                    {
                        mChannel_Stat = Channel_Stat.CH1_CH2;
                        mPageMainWindows.ChannelNotificationEvent(mChannel_Stat);
                        break;
                    }
            }
        }

        #region "Disable System MenuAlignment"
        /// <summary>
        /// Holds the private static SystemParameters field found by reflection; it stays null if
        /// the lookup finds nothing.
        /// </summary>
        private static FieldInfo _menuDropAlignmentField;

        /// <summary>
        /// Overrides the popup menu drop alignment in this application by
        /// writing the private menu drop alignment setting of SystemParameters,
        /// and keeps it overridden whenever the system setting changes.
        /// </summary>
        public static void DisableSystemMenuAlignment()
        {
            // When GetField finds no field it returns null, and the null-conditional SetValue in
            // EnsureStandardPopupAlignment then does nothing. Removing the handler before adding
            // it keeps repeated calls from subscribing twice.
            _menuDropAlignmentField = typeof(SystemParameters).GetField(
                "_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            EnsureStandardPopupAlignment();

            // update when the setting is changed
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
            SystemParameters.StaticPropertyChanged +=
                SystemParameters_StaticPropertyChanged;
        }

        /// <summary>
        /// Watch for system setting changes and change it back.
        /// </summary>
        private static void SystemParameters_StaticPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            EnsureStandardPopupAlignment();
        }

        /// <summary>
        /// Sets the menu drop alignment setting to false when it is set.
        /// </summary>
        private static void EnsureStandardPopupAlignment()
        {
            // Writes only while the setting reads true, so a change notification with the setting
            // already false leaves the field untouched.
            if (SystemParameters.MenuDropAlignment)
            {
                _menuDropAlignmentField?.SetValue(null, false);
            }
        }
        #endregion


        #region "Read QS12 Function"
        /// <summary>
        /// Win32 call that fills a volume's name, serial number, maximum component length, flags
        /// and file system name for a root path.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false)]
        static extern long GetVolumeInformation(
                string PathName,
                StringBuilder VolumeNameBuffer,
                UInt32 VolumeNameSize,
                ref UInt32 VolumeSerialNumber,
                ref UInt32 MaximumComponentLength,
                ref UInt32 FileSystemFlags,
                StringBuilder FileSystemNameBuffer,
                UInt32 FileSystemNameSize);


        /// <summary>
        /// Indexed [channel, position]: value k of a line goes to [k / 10, k % 10], so value 13
        /// lands in [1, 3], channel 2's fourth value.
        /// </summary>
        private string[,] SensorQS12Obj = new string[2, 10];
        /// <summary>
        /// Holds one line without its LF; 94 bytes is the longest line accepted.
        /// </summary>
        byte[] TempBuffer = new byte[94];
        /// <summary>
        /// Receives one read of at most 256 bytes per DataReceived call.
        /// </summary>
        byte[] buffer = new byte[256];

        /// <summary>
        /// Set on the serial worker thread and read and cleared by the UI-thread timer.
        /// </summary>
        private bool IsDatatransmit = false;

        /// <summary>
        /// Count of bytes in TempBuffer; TempBuffer.Length + 1 marks a line that overflowed and is
        /// waiting for its LF.
        /// </summary>
        private int BufferLen = 0;

        /// <summary>
        /// Runs on the UI thread through BeginInvoke and passes the grid itself, not a copy, to the
        /// monitor page.
        /// </summary>
        private void NotifySensorData()
        {
            mPageMainWindows.Sensor_Notification(SensorQS12Obj);
        }

        /// <summary>
        /// Runs on a worker thread. The bytes are gathered in TempBuffer up to LF. A line of 20
        /// comma-separated values fills SensorQS12Obj, channel 1's ten then channel 2's ten, and is
        /// handed to the monitor page on the UI thread. A line longer than TempBuffer, or with
        /// other than 20 values, is dropped whole.
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            // The read is capped at buffer's length, so at most 256 bytes are taken per call.
            int count = port.Read(buffer, 0, Math.Min(port.BytesToRead, buffer.Length));

            for (int index = 0; index < count; index++)
            {
                if (buffer[index] == 0x0A)
                {
                    // Up to 94 means the line fit; 95 is the overflow mark. A 94-byte line is
                    // parsed, while a 95th byte sets the mark and the whole line is dropped at its
                    // LF.
                    if (BufferLen <= TempBuffer.Length)
                    {
                        // A trailing CR is removed before splitting on commas. An empty line
                        // yields one empty value and fails the 20-value check.
                        string[] values = Encoding.ASCII.GetString(TempBuffer, 0, BufferLen).TrimEnd('\r').Split(',');
                        if (values.Length == SensorQS12Obj.Length)
                        {
                            for (int k = 0; k < values.Length; k++)
                            {
                                SensorQS12Obj[k / 10, k % 10] = values[k];
                            }
                            IsDatatransmit = true;
                            this.Dispatcher.BeginInvoke(new Action(() => { NotifySensorData(); }));
                        }
                    }
                    // Reset after every LF, whether the line was accepted, dropped for overflow or
                    // dropped for a wrong value count.
                    BufferLen = 0;
                }
                else if (BufferLen < TempBuffer.Length)
                {
                    TempBuffer[BufferLen] = buffer[index];
                    BufferLen++;
                }
                else
                {
                    // One past the length marks the line as too long until its LF.
                    BufferLen = TempBuffer.Length + 1;
                }
            }
        }
        #endregion
    }
}
