-- Stand-in for SQL Server, used only to run the project here: a small sample seed script.
-- Start: mono SqlServerStandIn.exe 14330 sample.sql ABCDEFGHIJKLMNOP2024
-- Statements end with ';' (or a GO line). Dates are written year first ('2024-03-05'), which
-- reads the same under every DATEFORMAT.
CREATE TABLE StoreDocumentsHead (
  IdNumber int NOT NULL PRIMARY KEY,
  NumberDoc int,
  DocumentDate datetime,
  RateOfExchnge float,
  TotalSum decimal(15,2),
  CurrencySum decimal(15,2),
  KindDocInventory smallint,
  Customer nvarchar(50)
);
INSERT INTO StoreDocumentsHead VALUES (1001, 17, '2024-03-05', 1.95583, 250.50, 128.08, 2, 'First customer');
INSERT INTO StoreDocumentsHead VALUES (1002, 18, '2024-03-12 10:30:00', NULL, 99.90, NULL, 3, NULL);

CREATE TABLE CashAccounts (Code int NOT NULL PRIMARY KEY, Name nvarchar(50));
INSERT INTO CashAccounts VALUES (1, 'Main cash');

CREATE TABLE CashAccState (
  CashAccount int NOT NULL,
  ForDate datetime NOT NULL,
  BegBalance money,
  EndBalance money
);
INSERT INTO CashAccState VALUES (1, '2024-01-31', 0, 100);
INSERT INTO CashAccState VALUES (1, '2024-02-15', 100, 80);
