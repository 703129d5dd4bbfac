using System.Drawing;
using System.Windows.Forms;

/// <summary>A progress bar that draws its own bar colour and a line of text over the bar.</summary>
internal class ProgressGauge : Control
{
    private int minimum;
    private int maximum = 100;
    private int value;
    private Color barColor = Color.Green;

    public ProgressGauge()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
    }

    internal void SetBarColor(Color color) { barColor = color; Invalidate(); }
    internal void SetMinimum(int minimum) { this.minimum = minimum; Invalidate(); }
    internal void SetMaximum(int maximum) { this.maximum = maximum; Invalidate(); }
    internal void SetValue(int value) { this.value = value; Invalidate(); }
    internal int GetValue() { return value; }
    internal int GetMaximum() { return maximum; }
    internal void SetText(string text) { Text = text; Invalidate(); }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.Clear(BackColor);
        int range = maximum - minimum;
        int width = range <= 0 ? 0 : ClientSize.Width * (value - minimum) / range;
        using (var brush = new SolidBrush(barColor))
            e.Graphics.FillRectangle(brush, 0, 0, width, ClientSize.Height);
        TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
}
