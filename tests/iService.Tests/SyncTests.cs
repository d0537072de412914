using System;
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models;
using iService.Models.ViewModels;
using iService.Views;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace iService.Tests
{
    public class SyncTests
    {
        private readonly ITestOutputHelper _output;
        public SyncTests(ITestOutputHelper output) { _output = output; }

        [Fact]
        public void FirstLoginImportsTheDataAndDownloadsMyWorkItems()
        {
            var app = AppHost.LoginTechnician();
            AppHost.WaitFor(() => AppHost.Screen().Contains("New installation"));
            var open = new[] { Incident("Printer jammed " + Guid.NewGuid(), "New"), Incident("Screen flickers " + Guid.NewGuid(), "In Progress") };
            var resolved = Incident("Mouse fixed " + Guid.NewGuid(), "Resolved");

            AppHost.Tap("YES");
            AppHost.WaitFor(() => AppHost.Screen().Contains("Initial download"), 120);
            AppHost.Tap("YES");
            try { AppHost.WaitFor(() => AppHost.Screen() == "AppShell", 120); } finally { _output.WriteLine(AppHost.Run(AppHost.Screen)); }

            var stored = AppHost.Run(() => SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().ToList()).Select(r => r.BusObRecId).ToList();
            Assert.Subset(new HashSet<string>(stored), open.ToHashSet());
            Assert.DoesNotContain(resolved, stored);
            Assert.True(StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized);
            var list = AppHost.Run(() => ((MainScreenViewModel)((Shell)app.MainPage).CurrentPage.BindingContext).ItemsListView);
            Assert.Subset(list.Select(i => i.BusObRecId).ToHashSet(), open.ToHashSet());
        }

        /// <summary>
        /// An incident saved on the server through the app's connector, assigned to the logged-in
        /// technician; returns its rec id.
        /// </summary>
        private static string Incident(string shortDescription, string status)
        {
            var fields = new Dictionary<string, string>
            {
                ["ShortDescription"] = shortDescription,
                ["Status"] = status,
                ["AssignedToID"] = StaticData.Instance.ActiveUser.RecordId,
                ["CreatedDateTime"] = DateTime.Now.ToString(System.Globalization.CultureInfo.GetCultureInfo("en-US"))
            };
            var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Incident");
            return LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(new SaveRequest
            {
                BusObId = summary.BusObId,
                Fields = fields.Select(f => new FieldTemplateItem { Name = f.Key, Value = f.Value, Dirty = true }).ToList(),
                Persist = true
            }).BusObRecId;
        }
    }
}
