/*
 * Tests the SQLite repositories with a fresh TestHostFactory in each test. The tests cover
 * uniqueness failures and the message texts they carry, and the EFT-client lock under concurrent
 * callers. They also cover transaction filtering, ordering and paging, clearing site and client
 * references on delete, and a transaction's insert-then-update round trip. Most tests start from
 * AddSiteClientAndWorkstation, which stores one linked site, EFT client and workstation.
 */
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace OPIBridge.Tests
{
    /// <summary>
    /// The SQLite repositories, resolved from the real Startup.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// Builds every name and the OPISiteId from name, so calls with different names never
        /// collide on unique names; each call still uses workstation number "1". The returned
        /// entities carry the Ids assigned on save, which is why callers can read Id.Value.
        /// </summary>
        private static async Task<(Site site, EFTClient client, PointOfSale pos)> AddSiteClientAndWorkstation(TestHostFactory host, string name)
        {
            var site = await host.Get<ISiteRepository>().AddUpdateSiteAsync(new Site { Name = name, OPISiteId = "MID-" + name });
            var client = await host.Get<IEFTClientRepository>().AddUpdateEFTClientAsync(new EFTClient { Name = "EFT " + name, Address = "localhost", Port = 5050 });
            var pos = await host.Get<IPointOfSaleRepository>().AddUpdatePointOfSaleAsync(new PointOfSale { Name = "WS " + name, WorkstationNumber = "1", SiteId = site.Id.Value, EFTClientId = (int)client.Id.Value });
            return (site, client, pos);
        }

        [Fact]
        public async Task DuplicatesFailWithTheTextsThePagesLookFor()
        {
            using var host = new TestHostFactory();
            var sites = host.Get<ISiteRepository>();
            var (site, client, _) = await AddSiteClientAndWorkstation(host, "A");
            var other = await sites.AddUpdateSiteAsync(new Site { Name = "B", OPISiteId = "MID-B" });

            // A different OPISiteId does not help: the Name alone makes the insert fail.
            var ex = await Assert.ThrowsAsync<SQLiteException>(() => sites.AddUpdateSiteAsync(new Site { Name = "A", OPISiteId = "X" }));
            Assert.Contains("Name already exists", ex.Message);
            other.Name = "A";
            // The same check applies when an existing site is renamed onto a taken name.
            ex = await Assert.ThrowsAsync<SQLiteException>(() => sites.AddUpdateSiteAsync(other));
            Assert.Contains("Name already exists", ex.Message);

            var workstations = host.Get<IPointOfSaleRepository>();
            ex = await Assert.ThrowsAsync<SQLiteException>(() => workstations.AddUpdatePointOfSaleAsync(new PointOfSale { Name = "Dup", WorkstationNumber = "1", SiteId = site.Id.Value, EFTClientId = (int)client.Id.Value }));
            // On insert, a workstation number already used at the same site fails with a message
            // naming the column. The update case below fails with "Name already exists" instead.
            Assert.Contains("PointOfSale.WorkstationNumber", ex.Message);
            // An update to a number taken at the site fails with the text the Edit page looks for;
            // one that keeps its own number saves.
            var second = await workstations.AddUpdatePointOfSaleAsync(new PointOfSale { Name = "Second", WorkstationNumber = "2", SiteId = site.Id.Value });
            second.WorkstationNumber = "1";
            ex = await Assert.ThrowsAsync<SQLiteException>(() => workstations.AddUpdatePointOfSaleAsync(second));
            Assert.Contains("Name already exists", ex.Message);
            second.WorkstationNumber = "2";
            second.Name = "Renamed";
            Assert.Equal("Renamed", (await workstations.AddUpdatePointOfSaleAsync(second)).Name);
            // The number is unique per site only.
            Assert.NotNull(await workstations.AddUpdatePointOfSaleAsync(new PointOfSale { Name = "Other", WorkstationNumber = "1", SiteId = other.Id.Value }));
        }

        [Fact]
        public async Task EFTClientLockIsTakenOnce()
        {
            using var host = new TestHostFactory();
            var clients = host.Get<IEFTClientRepository>();
            var (_, client, pos) = await AddSiteClientAndWorkstation(host, "A");
            var id = (int)client.Id.Value;

            // Many workstations at once: none fails on the locked database, and exactly one of
            // those asking for a free client gets it.
            await Task.WhenAll(Enumerable.Range(1, 16).Select(i => Task.Run(async () =>
            {
                // 16 tasks each make 50 lock and unlock pairs, 800 of each, with the results
                // ignored; the phase passes only if no call throws.
                for (int k = 0; k < 50; k++)
                {
                    await clients.LockEFTClientAsync(id, i);
                    await clients.UnlockEFTClientAsync(id);
                }
            })));
            // The first phase ended every lock with an unlock, so the client is free here. Task i
            // asks with workstation id i, for ids 1 to 20.
            var taken = await Task.WhenAll(Enumerable.Range(1, 20).Select(i => Task.Run(() => clients.LockEFTClientAsync(id, i))));
            Assert.Single(taken, t => t);
            // While the client is held, a further request from the helper's workstation is
            // refused.
            Assert.False(await clients.LockEFTClientAsync(id, pos.Id));
            var locked = await clients.GetEFTClientAsync(id);
            Assert.True(locked.Locked);
            // Task i sits at index i - 1 in taken, so the winner's workstation id is its index
            // plus one; for example, taken[6] true means id 7 holds the lock.
            Assert.Equal(Array.IndexOf(taken, true) + 1, locked.LockedPointOfSaleId);

            // Editing the client keeps its lock.
            locked.Locked = false;
            await clients.AddUpdateEFTClientAsync(locked);
            // The saved object had Locked set to false, yet the lock attempt still fails, so
            // saving left the row's lock in place.
            Assert.False(await clients.LockEFTClientAsync(id, pos.Id));

            Assert.True(await clients.UnlockEFTClientAsync(id));
            Assert.True(await clients.LockEFTClientAsync(id, pos.Id));
            // UnlockAllEFTClientsAsync clears a lock taken through LockEFTClientAsync, as the read
            // below shows.
            await clients.UnlockAllEFTClientsAsync();
            Assert.False((await clients.GetEFTClientAsync(id)).Locked);
        }

        [Fact]
        public async Task TransactionsAreFilteredAndOrdered()
        {
            using var host = new TestHostFactory();
            var txns = host.Get<ITxnRepository>();
            // TransAmount "900" < "1000" as numbers but not as text.
            var rows = new[] { ("1", 1, 1, TxnState.Complete, "01", "900"), ("3", 1, 2, TxnState.Failed, "03", "1000"), ("2", 2, 3, TxnState.Complete, "01", "50") };
            // Rows are inserted in the order 1, 3, 2. Reading that order backwards gives the
            // default "2,3,1", newest first.
            foreach (var (seq, eft, pos, state, type, amount) in rows)
                await txns.AddUpdateTransactionAsync(new Transaction { SequenceNo = seq, EFTClientId = eft, PointOfSaleId = pos, State = state, TransType = type, TransAmount = amount, OtherAmount = "0" });

            string Seqs(System.Collections.Generic.IEnumerable<Transaction> list) => string.Join(",", list.Select(t => t.SequenceNo));
            Assert.Equal("2,3,1", Seqs(await txns.GetTransactionsAsync()));
            // pageSize keeps the first two rows of the default order.
            Assert.Equal("2,3", Seqs(await txns.GetTransactionsAsync(pageSize: 2)));
            Assert.Equal("3,1", Seqs(await txns.GetTransactionsAsync(eFTClientId: 1)));
            Assert.Equal("3", Seqs(await txns.GetTransactionsAsync(pointOfSaleId: 2)));
            // sortByState keeps only rows in that state (rows 2 and 1) rather than reordering all
            // three; combined with sortByType "03" it leaves only row 3.
            Assert.Equal("2,1", Seqs(await txns.GetTransactionsAsync(sortByState: (int)TxnState.Complete)));
            Assert.Equal("3", Seqs(await txns.GetTransactionsAsync(sortByState: (int)TxnState.Failed, sortByType: "03")));
            Assert.Equal("2", Seqs(await txns.GetTransactionsAsync(sequenceNo: "2")));
            Assert.Equal("1,2,3", Seqs(await txns.GetTransactionsAsync(sortByOpiNo: true)));
            // The amounts 50, 900 and 1000 sort numerically to 2,1,3. Sorted as text ("1000" <
            // "50" < "900") they would give 3,2,1.
            Assert.Equal("2,1,3", Seqs(await txns.GetTransactionsAsync(sortByAmount: true)));
            // Gives the two Complete rows and leaves out the failed row 3; with the extra argument
            // 1 only row 1 remains.
            Assert.Equal("1,2", Seqs(await txns.GetTransactionsByStateAsync(TxnState.Complete)));
            Assert.Equal("1", Seqs(await txns.GetTransactionsByStateAsync(TxnState.Complete, 1)));
        }

        [Fact]
        public async Task DeletingASiteOrEFTClientClearsItFromItsWorkstations()
        {
            using var host = new TestHostFactory();
            var workstations = host.Get<IPointOfSaleRepository>();
            var (site, client, pos) = await AddSiteClientAndWorkstation(host, "A");

            await host.Get<ISiteRepository>().DeleteSiteAsync(site.Id.Value);
            Assert.Null(await host.Get<ISiteRepository>().GetSiteAsync(site.Id.Value));
            // Deleting the site keeps the workstation but sets its SiteId to 0.
            Assert.Equal(0, (await workstations.GetPointOfSaleAsync(pos.Id.Value)).SiteId);
            // Another site's workstation "1" can lose its site as well.
            await host.Get<ISiteRepository>().DeleteSiteAsync((await AddSiteClientAndWorkstation(host, "B")).site.Id.Value);

            Assert.True(await host.Get<IEFTClientRepository>().DeleteEFTClientAsync((int)client.Id.Value));
            // As with sites, the workstation stays and its EFTClientId becomes 0.
            Assert.Equal(0, (await workstations.GetPointOfSaleAsync(pos.Id.Value)).EFTClientId);
        }

        [Fact]
        public async Task TransactionRoundTripKeepsCharAndEnumFields()
        {
            using var host = new TestHostFactory();
            var txns = host.Get<ITxnRepository>();
            var (site, client, pos) = await AddSiteClientAndWorkstation(host, "A");
            var before = DateTime.Now;

            var stored = await txns.AddUpdateTransactionAsync(new Transaction { SequenceNo = "000042", PointOfSaleId = pos.Id.Value, EFTClientId = (int)client.Id.Value, State = TxnState.PendingEFTClient, EFTTransType = 'P', TransType = "01", TransAmount = "1000" });
            Assert.True(stored.Id > 0);
            Assert.Equal('P', stored.EFTTransType);
            Assert.Equal(TxnState.PendingEFTClient, stored.State);
            // InsertionDateTime must fall between one second before the captured start and now.
            Assert.InRange(stored.InsertionDateTime, before.AddSeconds(-1), DateTime.Now);

            // The terminal's answer is written to the row the sequence number names.
            var answer = new Transaction { SequenceNo = "000042", PointOfSaleId = pos.Id.Value, EFTClientId = (int)client.Id.Value, State = TxnState.Complete, EFTTransType = 'R', TransType = "01", TransAmount = "1000", RespCode = "00" };
            // answer carries no Id. The second argument names the sequence number of the row to
            // overwrite, and the returned Id shows the existing row was updated rather than a new
            // one added.
            var updated = await txns.AddUpdateTransactionAsync(answer, "000042");
            Assert.Equal(stored.Id, updated.Id);
            var read = await txns.GetTransactionByPointOfSaleIdAndSequenceNoAsync("000042", pos.Id.Value);
            // EFTTransType changed from 'P' to 'R' and State from PendingEFTClient to Complete, so
            // both the char and the enum fields are saved and read back.
            Assert.Equal((TxnState.Complete, 'R', "00", "1000"), (read.State, read.EFTTransType, read.RespCode, read.TransAmount));
            Assert.Null(await txns.GetTransactionByPointOfSaleIdAndSequenceNoAsync("000043", pos.Id.Value));

            // The date window holds exactly this one row. The row comes joined with its client's
            // address and port, the workstation name and the site's id and name.
            var data = Assert.Single(await txns.GetTransactionsByDate(before.AddSeconds(-1), DateTime.Now.AddSeconds(1)));
            Assert.Equal((client.Address, client.Port, pos.Name, site.Id, site.Name), (data.Address, data.Port, data.POSName, (int?)data.SiteId, data.SiteName));
        }
    }
}
