-- Seed for the SQL Server stand-in, store-document words (groups 501-510): two rows of one store
-- document, their materials, measures, fiscal group and nomenclatures.
CREATE TABLE StoreDocumentsHead (
  IdNumber int NOT NULL PRIMARY KEY,
  TotalSum decimal(15,2),
  FromStore int
);
INSERT INTO StoreDocumentsHead VALUES (1001, 120.40, 3);

CREATE TABLE StoreDocumentsRows (
  StoreDocId int NOT NULL,
  NumberRow int NOT NULL,
  Inventory int,
  Quantity decimal(15,3),
  Price decimal(15,2),
  Numerator int
);
INSERT INTO StoreDocumentsRows VALUES (1001, 1, 501, 12, 10.00, 2);
INSERT INTO StoreDocumentsRows VALUES (1001, 2, 502, 8, 4.00, 1);

CREATE TABLE MaterialStocks (
  IdNumber int NOT NULL PRIMARY KEY,
  Measure int,
  FiscalGroup int,
  TypeOfMaterialStock smallint,
  DigitCode int,
  SymbolCode nvarchar(30),
  ElStatNumber int
);
INSERT INTO MaterialStocks VALUES (501, 1, 2, 901, 42, 'ABC', 7);
INSERT INTO MaterialStocks VALUES (502, 2, 2, 902, 43, 'ABD', 8);

CREATE TABLE Measures (Code int NOT NULL PRIMARY KEY, Numerator int);
INSERT INTO Measures VALUES (1, 4);
INSERT INTO Measures VALUES (2, 0);

CREATE TABLE FiscalGroups (Code int NOT NULL PRIMARY KEY, PercentVAT decimal(5,2));
INSERT INTO FiscalGroups VALUES (2, 20.00);

CREATE TABLE ListOfNomenclatures (Nomenclature smallint NOT NULL PRIMARY KEY, KindCode tinyint, MaxCodeLength tinyint);
INSERT INTO ListOfNomenclatures VALUES (901, 1, 6);
INSERT INTO ListOfNomenclatures VALUES (902, 2, 6);
