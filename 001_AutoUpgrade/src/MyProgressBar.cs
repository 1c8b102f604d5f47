/*
 * A progress bar that paints itself: a horizontal gradient fill sized by Value over Maximum, the
 * value with a percent sign centred on top, and a silver frame.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

namespace AutoUpgrade
{
    class MyProgressBar : ProgressBar
    {
        Brush brushLinear;
        Color begClr = Color.CornflowerBlue;
        Color endClr = Color.Green;
        
        Brush brushFont = new SolidBrush(Color.Black);
        Pen penFrame = new Pen(Color.Silver);
        Font fontText = new Font("Arial", 12, FontStyle.Bold);

        public MyProgressBar()
        {
            // With UserPaint, OnPaint draws the bar instead of the system; double buffering cuts
            // flicker.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);   
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            
            Graphics graph = e.Graphics;
            Rectangle rect = ClientRectangle;
            Rectangle drcr = new Rectangle(0, 0, rect.Width - 1, rect.Height - 1);

            // Example: width 537, Value 25 and Maximum 100 give a 134-pixel fill.
            rect.Width = (int)(rect.Width * ((double)Value / (double)Maximum));

            if (brushLinear == null)
            {
                // Built once over the full client area, so the colours stay in place as the fill
                // grows; it is not rebuilt after a resize.
                brushLinear = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle,
                              begClr, endClr, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
            }

            graph.FillRectangle(brushLinear, rect);

            string txt = Value.ToString() + "%";
            SizeF size = e.Graphics.MeasureString(txt, fontText);


            float fWidth = (this.Width / 2) - size.Width / 2;
            float fHeight = (this.Height / 2) - size.Height / 2;
            graph.DrawString(txt, fontText, brushFont, fWidth, fHeight);
            graph.DrawRectangle(penFrame, drcr);
        }
    }
}
