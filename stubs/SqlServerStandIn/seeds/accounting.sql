-- Seed for the SQL Server stand-in: rows for the accounting words (groups 200-234), used by the tests and the README examples.
-- Accounting month 3 of the year 2024 (the year comes from the database name).
CREATE TABLE Parameters (InModule int NOT NULL, Number int NOT NULL, Value nvarchar(50));
INSERT INTO Parameters VALUES (2, 1, '3');

CREATE TABLE Accounts (Account nvarchar(20) NOT NULL PRIMARY KEY, Kind int, InOrder nvarchar(20));
INSERT INTO Accounts VALUES ('411', 3, '9');

-- Account 411 with the analytic element in AnNomEl1: 7 and 8.
CREATE TABLE AccountingState (IdNumber int NOT NULL PRIMARY KEY, Account nvarchar(20),
  AnNomEl1 int, AnNomEl2 int, AnNomEl3 int, AnNomEl4 int, AnNomEl5 int, AnNomEl6 int, AnNomEl7 int);
INSERT INTO AccountingState VALUES (1, '411', 7, NULL, NULL, NULL, NULL, NULL, NULL);
INSERT INTO AccountingState VALUES (2, '411', 8, NULL, NULL, NULL, NULL, NULL, NULL);

CREATE TABLE AccountingStateMonth (IdNumber int NOT NULL, AccMonth int NOT NULL,
  PND decimal(15,2), PNK decimal(15,2), MPOD decimal(15,2), MPOK decimal(15,2), PND1 decimal(15,2), PNK1 decimal(15,2));
INSERT INTO AccountingStateMonth VALUES (1, 1, 100, 0, 40, 10, 24, 0);
INSERT INTO AccountingStateMonth VALUES (1, 2, 130, 0, 20, 5, 0, 0);
INSERT INTO AccountingStateMonth VALUES (1, 3, 145, 0, 30, 25, 0, 0);
INSERT INTO AccountingStateMonth VALUES (2, 1, 0, 60, 5, 15, 0, 15);
INSERT INTO AccountingStateMonth VALUES (2, 3, 0, 80, 0, 10, 0, 0);

CREATE TABLE AccDocumentsHead (IdNumber int NOT NULL PRIMARY KEY, AccMonth int);
INSERT INTO AccDocumentsHead VALUES (555, 3);
INSERT INTO AccDocumentsHead VALUES (556, 2);

CREATE TABLE AccDocumentsRows (IdNumber int NOT NULL, RowInAccScheme int, AccountDebit nvarchar(20), AccountCredit nvarchar(20),
  RowSum decimal(15,2), UnAnSign1ValueCredit decimal(15,2));
INSERT INTO AccDocumentsRows VALUES (555, NULL, '411', '702', 100, 4);
INSERT INTO AccDocumentsRows VALUES (555, NULL, '411', '702', 50, 1);
INSERT INTO AccDocumentsRows VALUES (555, 1, '702', '411', 30, NULL);
INSERT INTO AccDocumentsRows VALUES (556, NULL, '411', '702', 70, 2);

CREATE TABLE RatesOfExchange (BANK int, KindCurrency int, RateDate datetime, CurrencyRate1 float, ForQuantity int);
INSERT INTO RatesOfExchange VALUES (3, 36, '2024-03-05', 3.9, 2);

CREATE TABLE CalcGroupAccAnalysis (IdNumber int NOT NULL PRIMARY KEY, Final bit);
INSERT INTO CalcGroupAccAnalysis VALUES (10, 1);
INSERT INTO CalcGroupAccAnalysis VALUES (11, 0);

CREATE TABLE CalcAccAnalysesHead (IdNumber int NOT NULL PRIMARY KEY, GroupId int, TowardsDate datetime, KindAccAnalysis int);
INSERT INTO CalcAccAnalysesHead VALUES (20, 10, '2024-03-31', 1);
INSERT INTO CalcAccAnalysesHead VALUES (21, 10, '2024-02-29', 1);
INSERT INTO CalcAccAnalysesHead VALUES (22, 11, '2024-03-31', 1);

CREATE TABLE CalcAccAnalysesRows (GroupId int, HeadId int, RowId int, ColumnId int, Amount decimal(15,2));
INSERT INTO CalcAccAnalysesRows VALUES (10, 20, 1, 1, 100);
INSERT INTO CalcAccAnalysesRows VALUES (10, 20, 1, 2, 20);
INSERT INTO CalcAccAnalysesRows VALUES (10, 20, 2, 1, 30);
INSERT INTO CalcAccAnalysesRows VALUES (10, 20, 3, 1, 5);
INSERT INTO CalcAccAnalysesRows VALUES (10, 21, 1, 1, 7);
INSERT INTO CalcAccAnalysesRows VALUES (11, 22, 1, 1, 1000);
