/*
 * Raises a static callback when the Close button is clicked; Page_AboutDialog subscribes to it in
 * its constructor and hides its window in response.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorveVel
{
    /// <summary>
    /// UC_AboutDialog.xaml 的互動邏輯
    /// </summary>
    public partial class UC_AboutDialog : UserControl
    {
        public delegate void UC_AboutDialogCloseEvent();
        public static UC_AboutDialogCloseEvent mUC_AboutDialogCloseEvent;

        public UC_AboutDialog()
        {
            InitializeComponent();
        }

        private void BT_Close_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the field is null, so the click does nothing.
            if (mUC_AboutDialogCloseEvent != null)
            {
                mUC_AboutDialogCloseEvent();
            }
        }
    }
}
