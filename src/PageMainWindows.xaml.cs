/*
 * Shows live readings from up to two wind channels on a WPF page: speed, unit, compass bearing, a
 * direction pointer and an alarm highlight, plus a clock that updates once a second.
 * ChannelNotificationEvent chooses the single-channel or dual-channel layout and stores that mode.
 * AlarmEnableValueNotification stores the speed unit and the alarm threshold. Sensor_Notification
 * then parses a string table of readings, converts and formats them, and writes only to the layout
 * for the stored mode. WindDirectionLevel maps a bearing to one of 16 sectors, and that index
 * picks both the text tag and the pointer margin from the position tables. The three notification
 * methods share state through the mode, unit and threshold fields, so the mode and unit should be
 * set before readings arrive; until then the unit is km/hr and the threshold is 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorveVel
{
    /// <summary>
    /// PageMainWindows.xaml 的互動邏輯
    /// </summary>
    public partial class PageMainWindows : Page
    {
        /// <summary>
        /// Top-left margins, in pixels, for the pointer image in the dual-channel view, with one
        /// row for each sector index 0 to 15 from WindDirectionLevel; column 0 is the left margin
        /// and column 1 the top margin.
        /// </summary>
        int[,] DirectionCH12Pos = { { 275, 318 }, { 323, 327 }, { 363, 354 }, { 391, 394 }, { 401, 442 }, { 390, 490 }, { 364, 531 }, { 323, 558 }, { 275, 568 }, { 227, 558 }, { 186, 531 }, { 158, 490 }, { 148, 442 }, { 159, 394 }, { 186, 353 }, { 227, 327 } };
        /// <summary>
        /// Same layout as DirectionCH12Pos, but for the single-channel dial; row 0 is also where
        /// ChannelNotificationEvent parks the pointer when the mode changes.
        /// </summary>
        int[,] DirectionCHPos = { { 269, 93 }, { 335, 106 }, { 394, 142 }, { 432, 199 }, { 447, 266 }, { 432, 333 }, { 394, 391 }, { 336, 428 }, { 268, 441 }, { 199, 431 }, { 142, 392 }, { 104, 335 }, { 92, 265 }, { 106, 198 }, { 144, 141 }, { 202, 103 } };
        /// <summary>
        /// Text tag for each sector index from WindDirectionLevel, so level 12 shows "W" and levels
        /// 1, 2 and 3 all show "NE".
        /// </summary>
        string[] DirectionTag = { "N", "NE", "NE", "NE", "E", "SE", "SE", "SE", "S", "SW", "SW", "SW", "W", "NW", "NW", "NW", "N" };

        /// <summary>
        /// Display mode last set by ChannelNotificationEvent; Sensor_Notification reads it to
        /// decide which controls to write.
        /// </summary>
        MainWindow.Channel_Stat mChannel_Stat;
        /// <summary>
        /// Unit used to scale and label speeds; stays km/hr until AlarmEnableValueNotification is
        /// called.
        /// </summary>
        MainWindow.WindSpeedUnit mWindSpeedUnit = MainWindow.WindSpeedUnit.kmhr;
        /// <summary>
        /// Threshold compared with the converted speed. It starts at 0, so before
        /// AlarmEnableValueNotification any parsed speed above 0.0 raises the alarm.
        /// </summary>
        double AlarmValue;

        /// <summary>
        /// One timer per page instance, reused across each load and unload of the page.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        public PageMainWindows()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Switches between the single view (CH1 or CH2) and the dual view (CH1_CH2), stores the
        /// mode, and puts placeholder zeros in the speed fields until the next reading. A mode
        /// outside these three cases is still stored and still resets the single-view direction,
        /// but it changes no visibility.
        /// </summary>
        public void ChannelNotificationEvent(MainWindow.Channel_Stat mChannel_Stat)
        {
            this.mChannel_Stat = mChannel_Stat;

            // Clears the single view's direction tag and moves its pointer to row 0 of
            // DirectionCHPos, so a bearing from the previous mode is not left on screen; the
            // dual-view pointers are not touched here.
            TB_CH_Single_Direction.Text = "";
            IMG_CH_Single_Pos.Margin = new System.Windows.Thickness(DirectionCHPos[0, 0], DirectionCHPos[0, 1], 0, 0);

            switch (mChannel_Stat)
            {
                case MainWindow.Channel_Stat.CH1:
                    {
                        TB_ShowCHStatus_1.Text = "CH1";
                        // In a single-channel mode the second status label and the dual view are
                        // hidden, and CH1 and CH2 share the same single-view controls; only the
                        // status text differs.
                        TB_ShowCHStatus_2.Visibility = System.Windows.Visibility.Hidden;
                        Single_CH_View.Visibility = System.Windows.Visibility.Visible;
                        Couple_CH_View.Visibility = System.Windows.Visibility.Hidden;
                        CH_Tag_1.Visibility = System.Windows.Visibility.Visible;
                        CH_Tag_2.Visibility = System.Windows.Visibility.Visible;
                        TB_CH_WindSpeed.Text = "0";
                    }
                    break;

                case MainWindow.Channel_Stat.CH2:
                    {
                        TB_ShowCHStatus_1.Text = "CH2";
                        TB_ShowCHStatus_2.Visibility = System.Windows.Visibility.Hidden;
                        Single_CH_View.Visibility = System.Windows.Visibility.Visible;
                        Couple_CH_View.Visibility = System.Windows.Visibility.Hidden;
                        CH_Tag_1.Visibility = System.Windows.Visibility.Visible;
                        CH_Tag_2.Visibility = System.Windows.Visibility.Visible;
                        TB_CH_WindSpeed.Text = "0";
                    }
                    break;

                case MainWindow.Channel_Stat.CH1_CH2:
                    {
                        TB_ShowCHStatus_1.Text = "CH1";
                        // Dual mode shows the second status label and the dual view, hides both
                        // channel tags, and zeroes both per-channel speed fields.
                        TB_ShowCHStatus_2.Visibility = System.Windows.Visibility.Visible;
                        Single_CH_View.Visibility = System.Windows.Visibility.Hidden;
                        Couple_CH_View.Visibility = System.Windows.Visibility.Visible;
                        CH_Tag_1.Visibility = System.Windows.Visibility.Hidden;
                        CH_Tag_2.Visibility = System.Windows.Visibility.Hidden;
                        TB_CH1_WindSpeed.Text = "0";
                        TB_CH2_WindSpeed.Text = "0";
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the unit and threshold for later Sensor_Notification calls; nothing on screen
        /// changes until the next reading arrives.
        /// </summary>
        public void AlarmEnableValueNotification(MainWindow.WindSpeedUnit mWindSpeedUnit, double mAlarm)
        {
            this.mWindSpeedUnit = mWindSpeedUnit;
            AlarmValue = mAlarm;
        }

        /// <summary>
        /// Expects row 0 for CH1 and row 1 for CH2, with the speed in column 0 and the bearing in
        /// column 6, so the table needs at least 2 rows and 7 columns. Any value that fails to
        /// parse, including null, leaves its text as "- -", and a failed bearing also hides that
        /// channel's dial.
        /// </summary>
        public void Sensor_Notification(string[,] Sensor)
        {
            double i;
            double j;

            double i2;
            double j2;

            // These TryParse calls use the current culture. Their success flags decide every later
            // branch, and the parsed bearings i2 and j2 supply the degree text.
            bool i_isNum = double.TryParse(Sensor[0, 0], out i);
            bool j_isNum = double.TryParse(Sensor[1, 0], out j);

            bool i_isNum2 = double.TryParse(Sensor[0, 6], out i2);
            bool j_isNum2 = double.TryParse(Sensor[1, 6], out j2);

            // An alarm flag stays false when its speed does not parse, so a missing reading is
            // always drawn in white.
            bool CH1_Alarm = false;
            bool CH2_Alarm = false;

            string CH1_WindSpeed = "- -";
            string CH2_WindSpeed = "- -";

            string CH1_WindDir = "- -";
            string CH2_WindDir = "- -";

            string unit = "km/hr";

            // Factor applied to the raw speed. km/hr uses 1, so the raw reading is taken as km/hr
            // and each other case scales it. A unit that matches no case leaves the factor at 0
            // and the label at "km/hr", so every parsed speed shows 0.0.
            double unit_ranges = 0;

            switch (mWindSpeedUnit)
            {
                case MainWindow.WindSpeedUnit.ms:
                    unit_ranges = 0.2777779996395111;
                    unit = "m/s";
                    break;

                case MainWindow.WindSpeedUnit.kmhr:
                    unit_ranges = 1;
                    unit = "km/hr";
                    break;

                case MainWindow.WindSpeedUnit.mph:
                    unit = "MPH";
                    unit_ranges = 0.6213709712028503;
                    break;

                case MainWindow.WindSpeedUnit.knots:
                    unit = "knots";
                    unit_ranges = 0.5399569869041443;
                    break;

                case MainWindow.WindSpeedUnit.fts:
                    unit = "ft/s";
                    unit_ranges = 0.9113439917564392;
                    break;

            }

            double dataV;
            if (i_isNum == true)
            {
                // Converts the speed, then truncates it to one decimal by flooring ten times the
                // value. For 36 km/hr shown in m/s: 36 × 0.2777779996395111 = 10.000008, times 10
                // is 100.00008, floored to 100, giving 10.0. In km/hr, 12.38 becomes 123.8,
                // floored to 123, giving 12.3. Flooring moves negative values down, so -1.25
                // becomes -1.3.
                dataV = (Math.Floor((Convert.ToDouble(Sensor[0, 0]) * unit_ranges) * 10) / 10);
                CH1_WindSpeed = dataV.ToString("0.0");

                // The threshold is compared with the converted, truncated value, and the test is
                // strict, so a speed equal to AlarmValue does not alarm.
                if (dataV > AlarmValue)
                {
                    CH1_Alarm = true;
                }
                else
                {
                    CH1_Alarm = false;
                }
            }

            if (j_isNum == true)
            {
                // CH2 follows the same conversion and alarm rule as CH1, reusing dataV.
                dataV = (Math.Floor((Convert.ToDouble(Sensor[1, 0]) * unit_ranges) * 10) / 10);
                CH2_WindSpeed = dataV.ToString("0.0");

                if (dataV > AlarmValue)
                {
                    CH2_Alarm = true;
                }
                else
                {
                    CH2_Alarm = false;
                }
            }

            int level;
            if (i_isNum2 == true)
            {
                // Convert.ToInt32 rounds halves to the nearest even number, so 270.5 shows as 270°
                // and 271.5 as 272°.
                level = Convert.ToInt32(i2);
                // The parsed bearing is rounded to a whole number, and the "0°" format appends a
                // degree sign, for example 270 becomes "270°".
                CH1_WindDir = (level).ToString("0°");
            }
            if (j_isNum2 == true)
            {
                level = Convert.ToInt32(j2);
                CH2_WindDir = (level).ToString("0°");
            }

            // Sector index for the dial; in the dual view it is overwritten for CH2 after CH1 has
            // used it.
            int Dlevel = 0;
            // Only the view matching the mode set by ChannelNotificationEvent is updated. Readings
            // for a channel that is not shown are parsed but dropped.
            switch (mChannel_Stat)
            {
                case MainWindow.Channel_Stat.CH1:
                    {
                        TB_CH_WindSpeed.Text = CH1_WindSpeed;
                        TB_CH_Single_Unit.Text = unit;
                        TB_CH_Single_Direction_Num.Text = CH1_WindDir;

                        if (i_isNum2 == true)
                        {
                            // The bearing is parsed again as a float, this time with the invariant
                            // culture, for the sector lookup. For 270, WindDirectionLevel returns
                            // 12, which gives the tag "W" and the margin (92, 265) from
                            // DirectionCHPos.
                            float value = float.Parse(Sensor[0, 6], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            Dlevel = WindDirectionLevel(value);
                            TB_CH_Single_Direction.Text = DirectionTag[Dlevel];
                            IMG_CH_Single_Pos.Margin = new System.Windows.Thickness(DirectionCHPos[Dlevel, 0], DirectionCHPos[Dlevel, 1], 0, 0);

                            IMG_CH_Single_DirBg.Visibility = System.Windows.Visibility.Visible;
                            IMG_CH_Single_Pos.Visibility = System.Windows.Visibility.Visible;
                            TB_CH_Single_Direction_Num.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            // With no valid bearing, the dial background, pointer and degree text
                            // are hidden and the tag is cleared, while the speed is still shown.
                            IMG_CH_Single_DirBg.Visibility = System.Windows.Visibility.Hidden;
                            IMG_CH_Single_Pos.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH_Single_Direction_Num.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH_Single_Direction.Text = "";
                        }

                        // The alarm state recolours all four single-view texts and shows the alarm
                        // marker. The else branch restores white and hides the marker, so every
                        // reading fully sets the colours.
                        if (CH1_Alarm == true)
                        {
                            CHAlarm.Visibility = Visibility.Visible;
                            TB_CH_WindSpeed.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH_Single_Unit.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH_Single_Direction.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH_Single_Direction_Num.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                        }
                        else
                        {
                            TB_CH_WindSpeed.Foreground = Brushes.White;
                            TB_CH_Single_Unit.Foreground = Brushes.White;
                            TB_CH_Single_Direction.Foreground = Brushes.White;
                            TB_CH_Single_Direction_Num.Foreground = Brushes.White;
                            CHAlarm.Visibility = Visibility.Hidden;
                        }
                    }
                    break;

                case MainWindow.Channel_Stat.CH2:
                    {
                        // CH2 in the single view uses the same controls and rules as CH1 but reads
                        // row 1 of the table.
                        TB_CH_WindSpeed.Text = CH2_WindSpeed;
                        TB_CH_Single_Unit.Text = unit;
                        TB_CH_Single_Direction_Num.Text = CH2_WindDir;

                        if (j_isNum2 == true)
                        {
                            float value = float.Parse(Sensor[1, 6], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            Dlevel = WindDirectionLevel(value);
                            TB_CH_Single_Direction.Text = DirectionTag[Dlevel];
                            IMG_CH_Single_Pos.Margin = new System.Windows.Thickness(DirectionCHPos[Dlevel, 0], DirectionCHPos[Dlevel, 1], 0, 0);

                            IMG_CH_Single_DirBg.Visibility = System.Windows.Visibility.Visible;
                            IMG_CH_Single_Pos.Visibility = System.Windows.Visibility.Visible;
                            TB_CH_Single_Direction_Num.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            IMG_CH_Single_DirBg.Visibility = System.Windows.Visibility.Hidden;
                            IMG_CH_Single_Pos.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH_Single_Direction_Num.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH_Single_Direction.Text = "";
                        }

                        if (CH2_Alarm == true)
                        {
                            CHAlarm.Visibility = Visibility.Visible;
                            TB_CH_WindSpeed.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH_Single_Unit.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH_Single_Direction.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH_Single_Direction_Num.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                        }
                        else
                        {
                            CHAlarm.Visibility = Visibility.Hidden;
                            TB_CH_WindSpeed.Foreground = Brushes.White;
                            TB_CH_Single_Unit.Foreground = Brushes.White;
                            TB_CH_Single_Direction.Foreground = Brushes.White;
                            TB_CH_Single_Direction_Num.Foreground = Brushes.White;
                        }
                    }
                    break;

                case MainWindow.Channel_Stat.CH1_CH2:
                    {
                        TB_CH1_WindSpeed.Text = CH1_WindSpeed;
                        TB_CH1_Single_Unit.Text = unit;
                        TB_CH1_Single_Direction_Num.Text = CH1_WindDir;

                        TB_CH2_WindSpeed.Text = CH2_WindSpeed;
                        TB_CH2_Single_Unit.Text = unit;
                        TB_CH2_Single_Direction_Num.Text = CH2_WindDir;

                        if (i_isNum2 == true)
                        {
                            // The dual view takes margins from DirectionCH12Pos, and each
                            // channel's dial is shown or hidden by its own parse result. For
                            // example, a bearing of 45 gives level 2, the tag "NE" and the margin
                            // (363, 354).
                            float value = float.Parse(Sensor[0, 6], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            Dlevel = WindDirectionLevel(value);
                            TB_CH1_Single_Direction.Text = DirectionTag[Dlevel];
                            IMG_CH1_Single_Pos.Margin = new System.Windows.Thickness(DirectionCH12Pos[Dlevel, 0], DirectionCH12Pos[Dlevel, 1], 0, 0);
                            IMG_CH1_Single_DirBg.Visibility = System.Windows.Visibility.Visible;
                            IMG_CH1_Single_Pos.Visibility = System.Windows.Visibility.Visible;
                            TB_CH1_Single_Direction_Num.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            IMG_CH1_Single_DirBg.Visibility = System.Windows.Visibility.Hidden;
                            IMG_CH1_Single_Pos.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH1_Single_Direction_Num.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH1_Single_Direction.Text = "";
                        }

                        if (j_isNum2 == true)
                        {
                            float value = float.Parse(Sensor[1, 6], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                            Dlevel = WindDirectionLevel(value);
                            TB_CH2_Single_Direction.Text = DirectionTag[Dlevel];
                            IMG_CH2_Single_Pos.Margin = new System.Windows.Thickness(DirectionCH12Pos[Dlevel, 0], DirectionCH12Pos[Dlevel, 1], 0, 0);
                            IMG_CH2_Single_DirBg.Visibility = System.Windows.Visibility.Visible;
                            IMG_CH2_Single_Pos.Visibility = System.Windows.Visibility.Visible;
                            TB_CH2_Single_Direction_Num.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            IMG_CH2_Single_DirBg.Visibility = System.Windows.Visibility.Hidden;
                            IMG_CH2_Single_Pos.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH2_Single_Direction_Num.Visibility = System.Windows.Visibility.Hidden;
                            TB_CH2_Single_Direction.Text = "";
                        }

                        // Each channel has its own alarm marker in the dual view, so one channel
                        // can be in alarm while the other stays white.
                        if (CH1_Alarm == true)
                        {
                            CH12_1Alarm.Visibility = Visibility.Visible;
                            TB_CH1_WindSpeed.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH1_Single_Unit.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH1_Single_Direction.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH1_Single_Direction_Num.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                        }
                        else
                        {
                            CH12_1Alarm.Visibility = Visibility.Hidden;
                            TB_CH1_WindSpeed.Foreground = Brushes.White;
                            TB_CH1_Single_Unit.Foreground = Brushes.White;
                            TB_CH1_Single_Direction.Foreground = Brushes.White;
                            TB_CH1_Single_Direction_Num.Foreground = Brushes.White;
                        }

                        if (CH2_Alarm == true)
                        {
                            CH12_2Alarm.Visibility = Visibility.Visible;
                            TB_CH2_WindSpeed.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH2_Single_Unit.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH2_Single_Direction.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                            TB_CH2_Single_Direction_Num.Foreground = new SolidColorBrush(Color.FromArgb(255, 251, 176, 59));
                        }
                        else
                        {
                            CH12_2Alarm.Visibility = Visibility.Hidden;
                            TB_CH2_WindSpeed.Foreground = Brushes.White;
                            TB_CH2_Single_Unit.Foreground = Brushes.White;
                            TB_CH2_Single_Direction.Foreground = Brushes.White;
                            TB_CH2_Single_Direction_Num.Foreground = Brushes.White;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps a bearing in degrees to a sector index 0 to 15, going clockwise from north. Each
        /// cardinal point gets a band 5 degrees either side (N is 355 to 5, E is 85 to 95, and so
        /// on). The diagonals 45, 135, 225 and 315 match only exactly, and the strict ranges
        /// between take the rest, so 5.5 and 44.9 both give 1. Values below 0, above 360, or NaN
        /// match no test and return 0.
        /// </summary>
        int WindDirectionLevel(float Direction)
        {
            int level = 0;

            // 0°~5° 為「N」
            if ((Direction >= 0) && (Direction <= 5))
            {
                level = 0;
            }

            // 6°~44° 為「NE-N」
            if ((Direction > 5) && (Direction < 45))
            {
                level = 1;
            }

            // 45°為「NE」
            if (Direction == 45)
            {
                level = 2;
            }

            // 46°~84° 為「NE-E」
            if ((Direction > 45) && (Direction < 85))
            {
                level = 3;
            }

            // 85°~95° 為「E」
            if ((Direction >= 85) && (Direction <= 95))
            {
                level = 4;
            }

            // 96°~134° 為「SE-E」
            if ((Direction > 95) && (Direction < 135))
            {
                level = 5;
            }

            // 135°為「SE」
            if (Direction == 135)
            {
                level = 6;
            }

            // 136°~174° 為「SE-S」
            if ((Direction > 135) && (Direction < 175))
            {
                level = 7;
            }

            // 175°~185° 為「S」
            if ((Direction >= 175) && (Direction <= 185))
            {
                level = 8;
            }

            // 186°~224° 為「SW-S」
            if ((Direction > 185) && (Direction < 225))
            {
                level = 9;
            }

            // 225°為「SW」
            if (Direction == 225)
            {
                level = 10;
            }

            // 226°~264° 為「SW-W」
            if ((Direction > 225) && (Direction < 265))
            {
                level = 11;
            }

            // 265°~275° 為「W」
            if ((Direction >= 265) && (Direction <= 275))
            {
                level = 12;
            }

            // 276°~314° 為「NW-W」
            if ((Direction > 275) && (Direction < 315))
            {
                level = 13;
            }

            // 315°為「NW」
            if (Direction == 315)
            {
                level = 14;
            }

            // 316°~354° 為「NW-N」
            if ((Direction > 315) && (Direction < 355))
            {
                level = 15;
            }

            // 355°~360° 為「N」
            if ((Direction >= 355) && (Direction <= 360))
            {
                // 360 falls in sector 0 along with 0, so both ends of the scale point north.
                level = 0;
            }
            return level;
        }

        /// <summary>
        /// The clock starts only while the page is loaded. Page_Unloaded stops it and removes the
        /// handler, so it does not keep ticking while another page is shown, and a page loaded
        /// again has one handler.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            timer.Tick -= timer_Tick;
        }

        /// <summary>
        /// Writes the current local time on each tick while the page is loaded. The time is read
        /// before Invoke, and the text update runs through the application's dispatcher.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            var dt = DateTime.Now;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The invariant culture with HH gives a 24-hour clock whose digits and separators
                // do not change with the user's regional settings.
                TB_NowTime.Text = dt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            });
        }
    }
}
