using iService.Views;
using Xunit;

namespace iService.Tests
{
    public class LoginTests
    {
        [Fact]
        public void TechnicianLogsInOnline()
        {
            var app = AppHost.LoginTechnician();
            Assert.IsType<AppShell>(AppHost.Run(() => app.MainPage));
        }
    }
}
