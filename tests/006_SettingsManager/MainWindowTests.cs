using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetworkDeviceInfo;
using Xunit;

namespace Tests.SettingsManager
{
    public class MainWindowTests
    {
        [Fact]
        public void TheWindowShowsWhetherTheServerRuns()
        {
            Install.StopServer();
            try
            {
                using (var form = new DeviceInfoForm())
                {
                    form.Show();
                    Label state = form.Controls.OfType<Panel>().Single().Controls.OfType<Label>().First(l => l.Text.StartsWith("ValnoTo Server"));
                    Assert.Contains("Stopped", state.Text);

                    Assert.Equal(0, Install.Run(Path.Combine(Install.Dir, "SettingsManager.exe"), "/start"));
                    Assert.True(Install.WaitFor(() => { Application.DoEvents(); return state.Text.Contains("Running"); }));
                }
            }
            finally
            {
                Install.StopServer();
            }
        }
    }
}
