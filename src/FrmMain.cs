using System.Windows.Forms;

namespace AttendProLite
{
    public partial class FrmMain : Form
    {
        public FrmMain()
        {
            InitializeComponent();
        }
    }
}
