/*
 * Drives the service's web pages over an in-process test server the way a browser would. Each post
 * first GETs the page with the form, scrapes its antiforgery token and takes its cookie, then
 * posts the fields. Redirects are followed by hand with the redirect's cookies, so the TempData
 * alert shows on the next page. xUnit builds a new instance per test, so each test gets a fresh
 * TestHostFactory and an empty database file; that is why freshly added rows can be expected at id
 * 1. Tests seed data through the repositories and check both the rendered HTML and what was
 * stored.
 */
using Dapper;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using OPIBridge.Util;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace OPIBridge.Tests
{
    /// <summary>
    /// The web pages, used through their forms and links the way a browser does.
    /// </summary>
    public sealed class PageTests : IDisposable
    {
        /// <summary>
        /// One host per test instance, disposed with it; the repositories fetched through it share
        /// the same database file as the pages.
        /// </summary>
        private readonly TestHostFactory host = new TestHostFactory();

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Turns Set-Cookie headers into a Cookie request header by keeping each cookie's
        /// name=value part and dropping its attributes; for example "a=1; path=/" and "b=2;
        /// httponly" give "a=1; b=2". It returns null when the response sets no cookie.
        /// </summary>
        private static string Cookies(HttpResponseMessage response)
        {
            return response.Headers.TryGetValues("Set-Cookie", out var values) ? string.Join("; ", values.Select(v => v.Split(';')[0])) : null;
        }

        private async Task<string> GetAsync(string url, string cookies = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (cookies != null)
                request.Headers.Add("Cookie", cookies);
            var response = await host.Client.SendAsync(request);
            // Any status other than 200 fails the test here, so callers only handle page bodies.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Decoded so assertions can use plain quotes and characters instead of HTML entities.
            return WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// GETs the page holding the form, then posts the fields to action with the page's
        /// antiforgery token and cookie, as the form does.
        /// </summary>
        private async Task<HttpResponseMessage> PostFormAsync(string page, string action, params (string, string)[] fields)
        {
            // The token and the cookie must come from the same GET, because ASP.NET Core
            // antiforgery checks the posted token against the cookie it issued with it.
            var form = await host.Client.GetAsync(page);
            var token = Regex.Match(await form.Content.ReadAsStringAsync(), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var request = new HttpRequestMessage(HttpMethod.Post, action)
            {
                Content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)).Append(new("__RequestVerificationToken", token)))
            };
            request.Headers.Add("Cookie", Cookies(form));
            // The response is returned without following a redirect, so callers can check the
            // status and Location themselves.
            return await host.Client.SendAsync(request);
        }

        /// <summary>
        /// Follows a redirect by hand, carrying the TempData cookie that holds the alert.
        /// </summary>
        private async Task<string> FollowAsync(HttpResponseMessage response, string location)
        {
            // The location must match exactly, including the query string.
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal(location, response.Headers.Location.OriginalString);
            // The cookies set on the redirect carry the TempData, which is why the alert text
            // appears on the page fetched next.
            return await GetAsync(location, Cookies(response));
        }

        /// <summary>
        /// Seeds a site, an EFT-Client and a workstation linked to both through the repositories,
        /// without the pages; the workstation stores the other two ids as int.
        /// </summary>
        private async Task<(Site, EFTClient, PointOfSale)> AddWorkstationAsync()
        {
            var site = await host.Get<ISiteRepository>().AddUpdateSiteAsync(new Site { Name = "Hotel", OPISiteId = "HOTEL1" });
            var client = await host.Get<IEFTClientRepository>().AddUpdateEFTClientAsync(new EFTClient { Name = "Desk", Address = "127.0.0.1", Port = 6000, CloudMode = true, CloudUsername = "user", CloudPassword = "secret", CloudPairingCode = "1234" });
            var pos = await host.Get<IPointOfSaleRepository>().AddUpdatePointOfSaleAsync(new PointOfSale { Name = "Bar", WorkstationNumber = "7", SiteId = (int)site.Id, EFTClientId = (int)client.Id });
            return (site, client, pos);
        }

        [Fact]
        public async Task CreateForms_AddSiteEFTClientAndWorkstation_ShownAndSearchedOnUI()
        {
            var html = await FollowAsync(await PostFormAsync("/Sites/Create", "/Sites/Create", ("Site.Name", "Hotel"), ("Site.OPISiteId", "HOTEL1")), "/UI");
            Assert.Contains("<strong>Success!</strong> Site \"Hotel\" (id: 1) was added", html);
            // The UI page's add-site button posts only the token and is expected to redirect to
            // the create form.
            Assert.Equal("/Sites/Create", (await PostFormAsync("/UI", "/UI?handler=SiteAdd")).Headers.Location.OriginalString);

            html = await FollowAsync(await PostFormAsync("/EFTClients/Create", "/EFTClients/Create", ("EFTClient.Name", "Desk"), ("EFTClient.Address", "127.0.0.1"), ("EFTClient.Port", "6000"),
                ("EFTClient.CloudMode", "true"), ("EFTClient.CloudUsername", "user"), ("EFTClient.CloudPassword", "secret"), ("EFTClient.CloudPairingCode", "1234")), "/UI");
            Assert.Contains("EFT-Client \"Desk\" (id: 1) was added", html);
            var client = await host.Get<IEFTClientRepository>().GetEFTClientAsync(1);
            // Checks that the cloud fields posted in the form reached the database, not just the
            // page.
            Assert.Equal((6000, true, "user", "secret", "1234"), (client.Port, client.CloudMode, client.CloudUsername, client.CloudPassword, client.CloudPairingCode));

            // The first GET of the workstation form already offers the site and the EFT-Client.
            html = await GetAsync("/PointOfSales/Create");
            Assert.Contains("<option value=\"1\">Hotel</option>", html);
            Assert.Contains("<option value=\"1\">Desk</option>", html);
            html = await FollowAsync(await PostFormAsync("/PointOfSales/Create", "/PointOfSales/Create", ("PointOfSale.Name", "Bar"), ("PointOfSale.WorkstationNumber", "7"),
                ("PointOfSale.SiteId", "1"), ("PointOfSale.EFTClientId", "1")), "/UI");
            Assert.Contains("Workstation \"Bar\" (number: 7) was added", html);
            Assert.Contains("<td>Bar</td>", html);
            Assert.Contains("<td>Hotel (HOTEL1)</td>", html);
            Assert.Contains("<td>Desk (127.0.0.1:6000)</td>", html);

            // A lowercase search still finds "Desk", and the workstation using that client is
            // listed, while the site row is filtered out.
            html = await GetAsync("/UI?searchString=desk");
            Assert.Contains("<td>Desk</td>", html);
            Assert.Contains("<td>Bar</td>", html);
            Assert.DoesNotContain("<td>Hotel</td>", html);
        }

        [Fact]
        public async Task EditForm_ShowsStoredEFTClientAndSavesChanges()
        {
            var (_, client, _) = await AddWorkstationAsync();
            var ui = await GetAsync("/UI");
            // The edit button posts to the UI page with the client's id in the query; the handler
            // then redirects to the edit form for that id.
            var edit = $"/UI?id={client.Id}&handler=EFTClientEdit";
            Assert.Contains($"action=\"{edit}\"", ui);
            var response = await PostFormAsync("/UI", edit);
            Assert.Equal($"/EFTClients/Edit?id={client.Id}", response.Headers.Location.OriginalString);

            var form = await GetAsync(response.Headers.Location.OriginalString);
            // The form is pre-filled from the stored row, the cloud password included.
            Assert.Contains("value=\"Desk\"", form);
            Assert.Contains("value=\"secret\"", form);
            // All fields are posted, unchanged ones too, since the form sends every field.
            var html = await FollowAsync(await PostFormAsync(response.Headers.Location.OriginalString, "/EFTClients/Edit", ("EFTClient.Id", client.Id.ToString()), ("EFTClient.Name", "Desk 2"),
                ("EFTClient.Address", "127.0.0.2"), ("EFTClient.Port", "6001"), ("EFTClient.CloudMode", "false"), ("EFTClient.CloudUsername", "user"), ("EFTClient.CloudPassword", "secret"), ("EFTClient.CloudPairingCode", "1234")), "/UI");
            Assert.Contains($"EFT-Client \"Desk 2\" (id: {client.Id}) was updated", html);
            Assert.Contains("<td>Desk 2 (127.0.0.2:6001)</td>", html);
            var stored = await host.Get<IEFTClientRepository>().GetEFTClientAsync((int)client.Id);
            // The stored row is checked, along with the list row, to show the changes were saved
            // and not only displayed.
            Assert.Equal(("Desk 2", 6001, false, "secret"), (stored.Name, stored.Port, stored.CloudMode, stored.CloudPassword));
        }

        [Fact]
        public async Task CreateSite_DuplicateName_ShowsItsMessage()
        {
            await host.Get<ISiteRepository>().AddUpdateSiteAsync(new Site { Name = "Hotel", OPISiteId = "HOTEL1" });

            var response = await PostFormAsync("/Sites/Create", "/Sites/Create", ("Site.Name", "Hotel"), ("Site.OPISiteId", "HOTEL2"));

            // A rejected name re-renders the form with 200 and an error alert instead of
            // redirecting to the UI page.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<strong>Error!</strong> Site \"Hotel\" already exist", WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
            // The duplicate left the first site as the only stored one.
            Assert.Single(await host.Get<ISiteRepository>().GetSitesAsync());
        }

        [Fact]
        public async Task DeleteButton_RemovesWorkstation()
        {
            var (_, _, pos) = await AddWorkstationAsync();
            var delete = $"/UI?id={pos.Id}&handler=PointOfSaleDelete";
            Assert.Contains($"action=\"{delete}\"", await GetAsync("/UI"));
            // A plain GET of the handler's address deletes nothing.
            await host.Client.GetAsync(delete);
            Assert.Single(await host.Get<IPointOfSaleRepository>().GetPointOfSalesAsync());

            var html = await FollowAsync(await PostFormAsync("/UI", delete), "/UI");

            Assert.Contains("Workstation deleted", html);
            Assert.DoesNotContain("<td>Bar</td>", html);
            Assert.Empty(await host.Get<IPointOfSaleRepository>().GetPointOfSalesAsync());
        }

        [Fact]
        public async Task Transactions_ListsStoredTransactionsAndFiltersThem()
        {
            var (_, client, pos) = await AddWorkstationAsync();
            // Amounts are zero-padded cents, so "000000001234" is listed as 12.34, and type "01"
            // is listed as Purchase; the third row's empty amount tests the NULL path.
            foreach (var (sequenceNo, type, amount) in new[] { ("000001", "01", "000000001234"), ("000002", "03", "000000000500"), ("000003", "01", "") })
                await host.Get<ITxnRepository>().AddUpdateTransactionAsync(new Transaction
                {
                    SequenceNo = sequenceNo, TransType = type, TransAmount = amount, OtherAmount = "0", State = TxnState.Complete,
                    PointOfSaleId = (int)pos.Id, EFTClientId = (int)client.Id, RespCode = "00", RespText = "APPROVED", RRN = "1", OfflineFlag = "N"
                });

            var html = await GetAsync("/Transactions");
            Assert.Contains("<td>000001</td>", html);
            // Rows 000001 and 000003 both have type "01", so this only shows that the type code is
            // mapped to a name.
            Assert.Contains("<td>Purchase</td>", html);
            Assert.Contains("<td>12.34</td>", html);
            Assert.Contains("<td>Complete</td>", html);
            Assert.Contains("<td>Bar</td>", html);
            Assert.Contains("<td>127.0.0.1:6000</td>", html);
            Assert.Contains("<td>000002</td>", html);
            // An empty amount is stored as NULL and listed as 0.00.
            Assert.Contains("<td>0.00</td>", html);

            // The filter form posts every field it holds; only FilterBySequenceNo narrows the list
            // here, with the other selectors left at 0 or empty.
            var response = await PostFormAsync("/Transactions", "/Transactions", ("TransactionsCount", "20"), ("sortByEFTClientId", "0"), ("sortByWorkStationId", "0"),
                ("sortByStateId", "0"), ("sortByTypeId", ""), ("FilterBySequenceNo", "000002"));
            // Not HTML-decoded, which the plain sequence-number cells do not need.
            html = await response.Content.ReadAsStringAsync();
            Assert.Contains("<td>000002</td>", html);
            Assert.DoesNotContain("<td>000001</td>", html);

            // When the transactions cannot be read the page still loads and says why.
            using (var db = host.Get<IDbFactory>().CreateWriteDb())
                db.Execute("ALTER TABLE Txn RENAME TO TxnAside");
            // Renaming the table makes the page's query fail with SQLite's generic message; the
            // database file belongs to this test's host, so no other test sees the missing table.
            Assert.Contains("<strong>Error!</strong> Failed to load transactions: SQL logic error", await GetAsync("/Transactions"));
        }

        [Fact]
        public async Task AboutEdit_ChangesTheLevelAboutShows()
        {
            // The level switch is static and shared by every host in the process, so the test
            // saves the level first and restores it in finally for the tests after it.
            var before = Logging.LoggingLevelSwitch.MinimumLevel;
            try
            {
                Assert.Equal("/About/Edit", (await PostFormAsync("/About", "/About?handler=LoggingEdit")).Headers.Location.OriginalString);
                // The edit form preselects the level in force before the change.
                Assert.Contains($"<option selected=\"selected\" value=\"{before}\">", await GetAsync("/About/Edit"));

                var html = await FollowAsync(await PostFormAsync("/About/Edit", "/About/Edit", ("LoggingLevel", "Fatal")), "/About");

                Assert.Contains("<span id=\"logging-level\">Fatal</span>", html);
                // Saving changes the shared switch itself, not only the text the About page shows.
                Assert.Equal(LogEventLevel.Fatal, Logging.LoggingLevelSwitch.MinimumLevel);
            }
            finally
            {
                Logging.LoggingLevelSwitch.MinimumLevel = before;
            }
        }
    }
}
