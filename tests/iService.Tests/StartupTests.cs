/*
 * Checks which page a new device opens on: the intro when its folder has no preferences file, the
 * login page once sign-up is recorded as completed.
 */
using System.IO;
using iService.Views;
using Xamarin.Forms;
using Xunit;

namespace iService.Tests
{
    public class StartupTests
    {
        [Fact]
        public void FirstLaunchShowsIntroAndLaterLaunchesShowLogin()
        {
            var app = AppHost.Start();
            Assert.IsType<Intro>(AppHost.Run(() => app.MainPage));

            var again = AppHost.Start(folder => File.WriteAllText(Path.Combine(folder, "preferences.json"), "{\"SignUpCompleted\":true}"));
            Assert.IsType<Login>(AppHost.Run(() => again.MainPage));
        }
    }
}
