-- Seed for the SQL Server stand-in: rows for the payment and receipt words (groups 901-911).
CREATE TABLE CashDocuments (
  IdNumber int NOT NULL PRIMARY KEY,
  AccAmount money,
  UserFieldFloat3 float,
  Maturity datetime,
  KindPayDocument int,
  KindPayDocDescr int,
  FreeNom2 int,
  ElFreeNom2 int
);
INSERT INTO CashDocuments VALUES (300, 500.00, 2.5, '2024-03-05', 10, 1, 15, 7);
INSERT INTO CashDocuments VALUES (301, 60.00, NULL, '2024-01-20', 10, 2, NULL, NULL);
INSERT INTO CashDocuments VALUES (302, 400.00, NULL, '2024-04-02', 10, 1, NULL, NULL);
INSERT INTO CashDocuments VALUES (303, 77.00, NULL, '2024-02-10', 11, 1, NULL, NULL);

CREATE TABLE PayRecInvoices (IdNumber int NOT NULL PRIMARY KEY, InvoiceNumber int, Partner int);
INSERT INTO PayRecInvoices VALUES (50, 7001, 900);
INSERT INTO PayRecInvoices VALUES (51, 7002, 901);

-- A currency revaluation and a provised invoice, both 400, linked to different invoices.
CREATE TABLE CurrencyRevaluation (IdNumber int NOT NULL PRIMARY KEY, PayRecInvId int);
INSERT INTO CurrencyRevaluation VALUES (400, 50);
CREATE TABLE ProvisedInvoices (IdNumber int NOT NULL PRIMARY KEY, PayRecInvId int);
INSERT INTO ProvisedInvoices VALUES (400, 51);

CREATE TABLE Partners (Partner int NOT NULL PRIMARY KEY, ElFrNomNumber1 int);
INSERT INTO Partners VALUES (901, 7);

CREATE TABLE PayRecInvDetails (
  AccountsId int NOT NULL,
  RowNumber int NOT NULL,
  CashDocId int,
  RowStatus int,
  DocSumWithVAT money
);
INSERT INTO PayRecInvDetails VALUES (50, 1, 300, 3, 120.00);
INSERT INTO PayRecInvDetails VALUES (50, 2, 301, 3, 30.00);
INSERT INTO PayRecInvDetails VALUES (51, 1, 300, 1, 999.00);
INSERT INTO PayRecInvDetails VALUES (51, 2, 302, 3, 400.00);
INSERT INTO PayRecInvDetails VALUES (51, 3, 303, 3, 77.00);

CREATE TABLE CashAccounts (Code int NOT NULL PRIMARY KEY);
INSERT INTO CashAccounts VALUES (1);
INSERT INTO CashAccounts VALUES (2);
INSERT INTO CashAccounts VALUES (3);

CREATE TABLE CashAccState (
  CashAccount int NOT NULL,
  ForDate datetime NOT NULL,
  BegBalance money,
  EndBalance money
);
INSERT INTO CashAccState VALUES (1, '2024-01-31', 0, 100);
INSERT INTO CashAccState VALUES (1, '2024-02-15', 100, 80);
INSERT INTO CashAccState VALUES (1, '2024-03-10', 80, 120);
INSERT INTO CashAccState VALUES (2, '2024-03-01', 50, 70);
INSERT INTO CashAccState VALUES (3, '2024-01-15', 0, 1000);
