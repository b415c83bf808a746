-- The tables and columns that ClientApplicationManager's SQL and the services read. The library
-- runs every connection in MSSQL mode, so [User] quotes a name as it does on SQL Server.
SET sql_mode = 'MSSQL';

CREATE TABLE [User] (
  Oid INT NOT NULL PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Password VARCHAR(50) CHARACTER SET utf8mb4 COLLATE utf8mb4_bin NOT NULL,
  Description VARCHAR(100),
  Staff INT NOT NULL DEFAULT 0,
  IsAdmin BOOLEAN NOT NULL DEFAULT FALSE,
  StyleForeColour INT NOT NULL DEFAULT 0,
  StyleBackColour INT NOT NULL DEFAULT 0,
  BorderForeColour INT NOT NULL DEFAULT 0,
  BorderBackColour INT NOT NULL DEFAULT 0
);

CREATE TABLE UserXAccount (
  Oid INT NOT NULL PRIMARY KEY,
  [User] INT NOT NULL,
  Account INT NOT NULL
);

CREATE TABLE SecurityRole (
  Oid INT NOT NULL PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Description VARCHAR(100)
);

CREATE TABLE UserXSecurityRole (
  Oid INT NOT NULL PRIMARY KEY,
  [User] INT NOT NULL,
  SecurityRole INT NOT NULL
);

CREATE TABLE UserXSecurityGroup (
  Oid INT NOT NULL PRIMARY KEY,
  [User] INT NOT NULL,
  SecurityGroup INT NOT NULL
);

CREATE TABLE SecurityGroupXSecurityRole (
  Oid INT NOT NULL PRIMARY KEY,
  SecurityGroup INT NOT NULL,
  SecurityRole INT NOT NULL
);

CREATE TABLE Staff (
  Oid INT NOT NULL PRIMARY KEY,
  Description VARCHAR(100),
  Branch INT NOT NULL DEFAULT 0
);

CREATE TABLE StaffInputBranch (
  Oid INT NOT NULL PRIMARY KEY,
  Staff INT NOT NULL,
  Branch INT NOT NULL
);

CREATE TABLE StaffReportingBranch (
  Oid INT NOT NULL PRIMARY KEY,
  Staff INT NOT NULL,
  Branch INT NOT NULL
);

CREATE TABLE Branch (
  Oid INT NOT NULL PRIMARY KEY,
  Company INT NOT NULL DEFAULT 0
);

CREATE TABLE DatabaseManager (
  Oid INT NOT NULL PRIMARY KEY,
  DefaultCompany INT NOT NULL DEFAULT 0,
  QuantityDecimalPlaces INT NOT NULL DEFAULT 0,
  PriceDecimalPlaces INT NOT NULL DEFAULT 0,
  WholesalerWebSite VARCHAR(200),
  WholesalerDatabase VARCHAR(100),
  WholesalerUserID VARCHAR(50),
  WholesalerPassword VARCHAR(50)
);

CREATE TABLE StockManager (
  Oid INT NOT NULL PRIMARY KEY,
  NationalStockWebSite VARCHAR(200),
  NationalStockDatabase VARCHAR(100),
  NationalStockUserID VARCHAR(50),
  NationalStockPassword VARCHAR(50)
);

CREATE TABLE PayableManager (
  Oid INT NOT NULL PRIMARY KEY
);

CREATE TABLE ReceivableManager (
  Oid INT NOT NULL PRIMARY KEY
);
