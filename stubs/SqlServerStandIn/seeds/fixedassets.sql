-- Seed for the SQL Server stand-in (used only to run the project here): fixed-asset words (groups 401-412).
-- Asset 42 has a state record and a document record; asset 43 has neither.
CREATE TABLE Parameters (InModule tinyint NOT NULL, Number tinyint NOT NULL, Value nvarchar(50));
INSERT INTO Parameters VALUES (4, 1, '3');

CREATE TABLE GenDocumentsNCA (Number int NOT NULL PRIMARY KEY, DocMonth tinyint);
INSERT INTO GenDocumentsNCA VALUES (7, 5);
INSERT INTO GenDocumentsNCA VALUES (8, 11);

CREATE TABLE StateNCA (
  Number int NOT NULL PRIMARY KEY,
  ValueUnderReview decimal(15,2),
  ResidualValue decimal(15,2),
  DateActMotion datetime,
  NumberGenDoc int
);
INSERT INTO StateNCA VALUES (42, 15000.00, 4000.00, '2024-03-05', 7);

CREATE TABLE DocumentsNCA (
  Number int NOT NULL PRIMARY KEY,
  ValueUnderReview decimal(15,2),
  ResidualValue decimal(15,2),
  DateActMotion datetime,
  NumberGenDoc int
);
INSERT INTO DocumentsNCA VALUES (42, 12500.00, 2500.00, '2024-11-20', 8);

CREATE TABLE StateNCAAccAmort (
  Number int NOT NULL PRIMARY KEY,
  AccumQuotaBegYear float,
  AccumQuotaReval float,
  AmortQuota1 float, AmortQuota2 float, AmortQuota3 float, AmortQuota4 float
);
INSERT INTO StateNCAAccAmort VALUES (42, 1000, 50, 100, 110, 120, 130);

CREATE TABLE DocNCAAccAmort (
  Number int NOT NULL PRIMARY KEY,
  AccumQuotaBegYear float,
  AccumQuotaReval float,
  AmortQuota1 float, AmortQuota2 float, AmortQuota3 float, AmortQuota4 float
);
INSERT INTO DocNCAAccAmort VALUES (42, 2000, 70, 200, 210, 220, 230);
