-- Schema of the OPI-Bridge database. SqLiteDbFactory runs this script each time it starts, so
-- every statement must leave an existing database unchanged.

-- WAL lets readers go on while a transaction is written; the setting is kept in the file.
PRAGMA journal_mode = WAL;

CREATE TABLE IF NOT EXISTS Site (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    OPISiteId TEXT NOT NULL,
    InsertionDateTime DATETIME
);

-- The site pages recognise a duplicate name by this message text.
CREATE TRIGGER IF NOT EXISTS Site_Name_Insert BEFORE INSERT ON Site
WHEN EXISTS (SELECT 1 FROM Site WHERE Name = NEW.Name)
BEGIN
    SELECT RAISE(ABORT, 'Name already exists');
END;

CREATE TRIGGER IF NOT EXISTS Site_Name_Update BEFORE UPDATE OF Name ON Site
WHEN EXISTS (SELECT 1 FROM Site WHERE Name = NEW.Name AND Id <> NEW.Id)
BEGIN
    SELECT RAISE(ABORT, 'Name already exists');
END;

CREATE TABLE IF NOT EXISTS EFTClient (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    Address TEXT NOT NULL,
    Port INTEGER NOT NULL,
    CloudMode BOOLEAN NOT NULL DEFAULT 0,
    CloudUsername TEXT,
    CloudPassword TEXT,
    CloudPairingCode TEXT,
    Locked BOOLEAN NOT NULL DEFAULT 0,
    LockedPointOfSaleId INTEGER,
    LockedDateTime DATETIME,
    InsertionDateTime DATETIME
);

-- SiteId and EFTClientId are 0 when the workstation has no site or no EFT-Client.
CREATE TABLE IF NOT EXISTS PointOfSale (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    WorkstationNumber TEXT NOT NULL,
    EFTClientId INTEGER NOT NULL DEFAULT 0,
    SiteId INTEGER NOT NULL DEFAULT 0,
    InsertionDateTime DATETIME
);

-- Unique within a site. Workstations left without a site (SiteId 0) are not checked, so deleting
-- two sites that both have workstation "1" does not fail. A duplicate insert fails with
-- "UNIQUE constraint failed: PointOfSale.SiteId, PointOfSale.WorkstationNumber".
CREATE UNIQUE INDEX IF NOT EXISTS PointOfSale_SiteId_WorkstationNumber
ON PointOfSale (SiteId, WorkstationNumber) WHERE SiteId <> 0;

-- The workstation Edit page recognises an update to a number taken at the site by this text.
CREATE TRIGGER IF NOT EXISTS PointOfSale_WorkstationNumber_Update BEFORE UPDATE OF SiteId, WorkstationNumber ON PointOfSale
WHEN NEW.SiteId <> 0 AND EXISTS (SELECT 1 FROM PointOfSale WHERE SiteId = NEW.SiteId AND WorkstationNumber = NEW.WorkstationNumber AND Id <> NEW.Id)
BEGIN
    SELECT RAISE(ABORT, 'Name already exists');
END;

CREATE INDEX IF NOT EXISTS PointOfSale_EFTClientId ON PointOfSale (EFTClientId);

-- Transactions. Amounts are the OPI strings as received (minor units, e.g. "1000" = 10.00; NULL when empty);
-- State is the TxnState number and EFTTransType the single-character code.
CREATE TABLE IF NOT EXISTS Txn (
    Id INTEGER PRIMARY KEY,
    State INTEGER NOT NULL DEFAULT 0,
    PointOfSaleId INTEGER NOT NULL DEFAULT 0,
    EFTClientId INTEGER NOT NULL DEFAULT 0,
    InsertionDateTime DATETIME,
    SequenceNo TEXT,
    TransType TEXT,
    EFTTransType TEXT,
    TransAmount TEXT,
    OtherAmount TEXT,
    RespCode TEXT,
    RespText TEXT,
    RRN TEXT,
    AuthCode TEXT,
    PAN TEXT,
    ExpiryDate TEXT,
    IssuerId TEXT,
    EntryMode TEXT,
    OfflineFlag TEXT,
    MerchantId TEXT,
    TerminalId TEXT,
    IndustryCode INTEGER NOT NULL DEFAULT 0,
    PrintData TEXT
);

CREATE INDEX IF NOT EXISTS Txn_PointOfSaleId_SequenceNo ON Txn (PointOfSaleId, SequenceNo);
CREATE INDEX IF NOT EXISTS Txn_State ON Txn (State);
CREATE INDEX IF NOT EXISTS Txn_InsertionDateTime ON Txn (InsertionDateTime);

-- At most one row, with Id = 1.
CREATE TABLE IF NOT EXISTS Activation (
    Id INTEGER PRIMARY KEY,
    ServiceStatus INTEGER,
    LastContactDate DATETIME
);

-- User and Content are JSON.
CREATE TABLE IF NOT EXISTS AuditLog (
    Id INTEGER PRIMARY KEY,
    User TEXT,
    Action TEXT,
    Content TEXT,
    InsertionDateTime DATETIME
);
