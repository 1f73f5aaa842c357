-- Stand-in for SQL Server, used only to run the project here: seed for the supply words (groups 801-811).
-- Invoice 5 has voucher 10; no voucher points to invoice 6; voucher 11 has no invoice.
CREATE TABLE SupplyInvoiceHead (
  IdNumber int NOT NULL PRIMARY KEY,
  InvoiceNumber int,
  SumWithVAT decimal(15,2),
  KindTaxCredit tinyint
);
INSERT INTO SupplyInvoiceHead VALUES (5, 3001, 120.00, 2);

CREATE TABLE SupplyInvoiceRows (
  SupplyInvoiceId int NOT NULL,
  RowNumber int NOT NULL,
  KindTaxCredit tinyint
);
INSERT INTO SupplyInvoiceRows VALUES (5, 1, 1);
INSERT INTO SupplyInvoiceRows VALUES (5, 2, NULL);

CREATE TABLE SupplyArtVchHead (
  IdNumber int NOT NULL PRIMARY KEY,
  InvoiceId int
);
INSERT INTO SupplyArtVchHead VALUES (10, 5);
INSERT INTO SupplyArtVchHead VALUES (11, NULL);

CREATE TABLE SupplyArtVchRows (
  SupplyArtVchId int NOT NULL,
  RowNumber int NOT NULL,
  Quantity decimal(15,3),
  Numerator decimal(15,3)
);
INSERT INTO SupplyArtVchRows VALUES (10, 1, 12.000, 4.000);

CREATE TABLE SuppliesRows (
  SupplyId int NOT NULL,
  SupplyRowNumber int NOT NULL,
  SupplySum decimal(15,2)
);
INSERT INTO SuppliesRows VALUES (20, 1, 75.25);
