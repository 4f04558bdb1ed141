using System.ComponentModel;
using System.Windows;

namespace DorveVel
{
    /// <summary>
    /// Page_AboutDialog.xaml 的互動邏輯
    /// </summary>
    public partial class Page_AboutDialog : Window
    {
        public Page_AboutDialog()
        {
            InitializeComponent();
            UC_AboutDialog.mUC_AboutDialogCloseEvent += Bridarix_AboutDialogCloseEvent;
        }

        private void Bridarix_AboutDialogCloseEvent()
        {
            Hide();
        }

        /// <summary>
        /// A closed window can't be shown again, so the close box only hides it and About can
        /// show it once more.
        /// </summary>
        private void Page_AboutDialog_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
