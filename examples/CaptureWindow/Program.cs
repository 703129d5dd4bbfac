using System;
using System.Windows.Forms;
using JalreVio;

// The capture window on the page given on the command line: CaptureWindow.exe http://127.0.0.1:8000/page.html
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var form = new JalreVioForm();
        form.Shown += (sender, e) => form.OpenPage(args[0]);
        Application.Run(form);
    }
}
