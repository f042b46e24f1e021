using System.Windows.Forms;

namespace AttendProLite
{
    public partial class FrmSettings : Form
    {
        public FrmSettings()
        {
            InitializeComponent();
        }
    }
}
