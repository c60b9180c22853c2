using Dapper;
using LANTARIX.WebAPI.Data;
using Microsoft.Extensions.Logging;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace OPIBridge.Data
{
    /// <summary>
    /// EFT-Clients in the EFTClient table, with the lock a workstation holds while it runs a
    /// transaction on one.
    /// </summary>
    public class EFTClientRepository : OPIRepositoryBase<EFTClientRepository, IDbFactory>, IEFTClientRepository
    {
        private const string SelectEFTClient = "SELECT Id, Name, Address, Port, CloudMode, CloudUsername, CloudPassword, CloudPairingCode, Locked, LockedPointOfSaleId, LockedDateTime, InsertionDateTime FROM EFTClient";

        private readonly IPointOfSaleRepository pointOfSaleRepository;

        public EFTClientRepository(IDbFactory dbFactory, ILogger<EFTClientRepository> log, IPointOfSaleRepository pointOfSaleRepository)
        {
            this.dbFactory = dbFactory;
            this.log = log;
            this.pointOfSaleRepository = pointOfSaleRepository;
        }

        public async Task<IEnumerable<EFTClient>> GetEFTClientsAsync()
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<EFTClient>(SelectEFTClient + " ORDER BY Id");
            }
        }

        /// <summary>
        /// Null when there is no EFT-Client with that id.
        /// </summary>
        public async Task<EFTClient> GetEFTClientAsync(int eftClientId)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QuerySingleOrDefaultAsync<EFTClient>(SelectEFTClient + " WHERE Id = @eftClientId", new { eftClientId });
            }
        }

        /// <summary>
        /// Takes the lock for the workstation when the EFT-Client is free; one UPDATE, so two
        /// callers cannot both get it. True when this call took it.
        /// </summary>
        public async Task<bool> LockEFTClientAsync(int eftClientId, int? pointOfSaleId)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                var rows = await db.ExecuteAsync("UPDATE EFTClient SET Locked = 1, LockedPointOfSaleId = @pointOfSaleId, LockedDateTime = @now WHERE Id = @eftClientId AND Locked = 0",
                    new { eftClientId, pointOfSaleId, now = DateTime.Now });
                return rows == 1;
            }
        }

        /// <summary>
        /// Frees the lock; true when the EFT-Client exists.
        /// </summary>
        public async Task<bool> UnlockEFTClientAsync(int eftClientId)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                var rows = await db.ExecuteAsync("UPDATE EFTClient SET Locked = 0, LockedPointOfSaleId = NULL WHERE Id = @eftClientId", new { eftClientId });
                return rows == 1;
            }
        }

        public async Task UnlockAllEFTClientsAsync()
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                await db.ExecuteAsync("UPDATE EFTClient SET Locked = 0, LockedPointOfSaleId = NULL WHERE Locked <> 0");
            }
        }

        /// <summary>
        /// Inserts an EFT-Client without Id (unlocked), updates the one with an Id and returns it
        /// as stored (null when the Id names none). An update leaves the lock fields alone.
        /// </summary>
        public async Task<EFTClient> AddUpdateEFTClientAsync(EFTClient eftClient)
        {
            using (var db = dbFactory.CreateWriteDb())
            {
                long id;
                if (eftClient.Id == null)
                {
                    await db.ExecuteAsync("INSERT INTO EFTClient (Name, Address, Port, CloudMode, CloudUsername, CloudPassword, CloudPairingCode, Locked, InsertionDateTime) " +
                        "VALUES (@Name, @Address, @Port, @CloudMode, @CloudUsername, @CloudPassword, @CloudPairingCode, 0, @InsertionDateTime)",
                        new { eftClient.Name, eftClient.Address, eftClient.Port, eftClient.CloudMode, eftClient.CloudUsername, eftClient.CloudPassword, eftClient.CloudPairingCode, InsertionDateTime = DateTime.Now });
                    id = dbFactory.GetIdentity(db);
                }
                else
                {
                    await db.ExecuteAsync("UPDATE EFTClient SET Name = @Name, Address = @Address, Port = @Port, CloudMode = @CloudMode, CloudUsername = @CloudUsername, " +
                        "CloudPassword = @CloudPassword, CloudPairingCode = @CloudPairingCode WHERE Id = @Id", eftClient);
                    id = eftClient.Id.Value;
                }
                return await db.QuerySingleOrDefaultAsync<EFTClient>(SelectEFTClient + " WHERE Id = @id", new { id });
            }
        }

        /// <summary>
        /// Deletes the EFT-Client and sets EFTClientId to 0 on its workstations; true when it
        /// existed.
        /// </summary>
        public async Task<bool> DeleteEFTClientAsync(int eftClientId)
        {
            await pointOfSaleRepository.ResetEFTClientOfPointOfSalesAsync(eftClientId);
            using (var db = dbFactory.CreateWriteDb())
            {
                var rows = await db.ExecuteAsync("DELETE FROM EFTClient WHERE Id = @eftClientId", new { eftClientId });
                return rows == 1;
            }
        }

        /// <summary>
        /// EFT-Clients whose Name, Address or Port contains the key, ignoring case.
        /// </summary>
        public async Task<IEnumerable<EFTClient>> SearchEFTClientsAsync(string key)
        {
            using (var db = dbFactory.CreateReadDb())
            {
                return await db.QueryAsync<EFTClient>(SelectEFTClient + " WHERE Name LIKE '%' || @key || '%' OR Address LIKE '%' || @key || '%' OR CAST(Port AS TEXT) LIKE '%' || @key || '%' ORDER BY Id",
                    new { key });
            }
        }
    }
}
