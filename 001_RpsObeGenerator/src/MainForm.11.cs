using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RpsObeGenerator
{
    public partial class MainForm : Form
    {
        private TextBox AddResponsiveField(Panel parent, string label, ref int y) { throw new NotImplementedException(); }
        private void AddResponsiveFieldPair(Panel parent, string label1, out TextBox box1, string label2, out TextBox box2, ref int y) { throw new NotImplementedException(); }
        private void BuildTabBahanKajian() { }
        private void BuildTabMingguan() { }
        private void BuildTabTugas() { }
        private void BindTugasDetail(int nomor) { }
        private void SaveCurrentTugasDetail() { }
    }
}
