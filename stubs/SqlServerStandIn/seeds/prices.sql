-- Stand-in for SQL Server: the seed for the price, rebate and sales words (groups 600-641).
-- Statistic rows are dated in the current month (YEAR/MONTH of GETDATE()), as the turnover
-- rebates count back from today.
CREATE TABLE MaterialStocks (IdNumber int NOT NULL PRIMARY KEY, FixedPrice float, QuantityRabat int);
INSERT INTO MaterialStocks VALUES (77, 12.5, 5);

CREATE TABLE InvoicesHead (IdNumber int NOT NULL PRIMARY KEY, SumWithVAT float, SumWithoutVAT float, SumNetRabat float);
INSERT INTO InvoicesHead VALUES (900, 1200, 1000, 0);
INSERT INTO InvoicesHead VALUES (901, 60, 50, 0);

CREATE TABLE ArticleVchHead (IdNumber int NOT NULL PRIMARY KEY, InvoiceIdNumber int);
INSERT INTO ArticleVchHead VALUES (50, 900);

CREATE TABLE Measures (Code int NOT NULL PRIMARY KEY, Numerator int);
INSERT INTO Measures VALUES (2, 2);

CREATE TABLE BasePriceList (SerialNumber int NOT NULL PRIMARY KEY, Measure int, Price1 float, Price2 float, Price3 float);
INSERT INTO BasePriceList VALUES (7, 2, 10, 9, 8);

CREATE TABLE BasePriceListDates (SerialNumber int NOT NULL, DatePriceList datetime NOT NULL, Price1 float);
INSERT INTO BasePriceListDates VALUES (7, '2024-02-01', 11);
INSERT INTO BasePriceListDates VALUES (7, '2024-03-01', 12);
INSERT INTO BasePriceListDates VALUES (7, '2024-04-01', 13);
INSERT INTO BasePriceListDates VALUES (8, '2024-03-20', 20);

CREATE TABLE PriceLists (SerialNumber int NOT NULL, KindPriceList int NOT NULL, Measure int);
INSERT INTO PriceLists VALUES (7, 1, 2);

CREATE TABLE PriceListsDates (SerialNumber int NOT NULL, KindPriceList int NOT NULL, DatePriceList datetime NOT NULL, Price float);
INSERT INTO PriceListsDates VALUES (7, 1, '2024-03-01', 14);
INSERT INTO PriceListsDates VALUES (8, 1, '2024-03-20', 30);

CREATE TABLE MaterialsInStores (Material int NOT NULL, Store int NOT NULL, Price1 float);
INSERT INTO MaterialsInStores VALUES (77, 1, 4.5);

-- Partner 301 is a branch of head office 300.
CREATE TABLE StatisticInvoices (Customer int, FromYear int, FromMonth int, SumWithoutVAT float, SumWithoutVATRb float, CustomerHeadOffice int);
INSERT INTO StatisticInvoices VALUES (300, YEAR(GETDATE()), MONTH(GETDATE()), 30, 28, 300);
INSERT INTO StatisticInvoices VALUES (300, YEAR(GETDATE()), MONTH(GETDATE()), 15, 14, 300);
INSERT INTO StatisticInvoices VALUES (300, YEAR(GETDATE()) - 1, MONTH(GETDATE()), 500, 500, 300);
INSERT INTO StatisticInvoices VALUES (301, YEAR(GETDATE()), MONTH(GETDATE()), 500, 500, 300);
INSERT INTO StatisticInvoices VALUES (302, YEAR(GETDATE()), MONTH(GETDATE()), 35, 32.5, 302);

CREATE TABLE StatisticInvServ (Customer int, ForYear int, ForMonth int, CalcQuantity float, CustomerHeadOffice int);
INSERT INTO StatisticInvServ VALUES (300, YEAR(GETDATE()), MONTH(GETDATE()), 80, 300);
INSERT INTO StatisticInvServ VALUES (300, YEAR(GETDATE()) - 1, MONTH(GETDATE()), 20, 300);

CREATE TABLE WPartnersCodeLevels (WPartner int NOT NULL, PrimaryInvoiceOffice int);
INSERT INTO WPartnersCodeLevels VALUES (300, 300);

CREATE TABLE QuantityRabatsRows (QuantityRabat int NOT NULL, Quantity float NOT NULL, Rabat float, ColumnInPriceList int);
INSERT INTO QuantityRabatsRows VALUES (5, 10, 1, 1);
INSERT INTO QuantityRabatsRows VALUES (5, 50, 3, 2);
INSERT INTO QuantityRabatsRows VALUES (5, 100, 5, 3);
INSERT INTO QuantityRabatsRows VALUES (6, 200, 7, 3);
INSERT INTO QuantityRabatsRows VALUES (6, 80, 6, 2);

CREATE TABLE RabatOnMakedTurnOver (ToValue float NOT NULL, Rabat float, ColumnInPriceList int);
-- Both turnover tables list a high band first, so only an ORDER BY ToValue finds the lowest band reached.
INSERT INTO RabatOnMakedTurnOver VALUES (20000, 8, 3);
INSERT INTO RabatOnMakedTurnOver VALUES (1000, 2, 1);
INSERT INTO RabatOnMakedTurnOver VALUES (5000, 4, 2);
INSERT INTO RabatOnMakedTurnOver VALUES (10000, 6, 3);

CREATE TABLE RabatOMTurnoverDates (AvailableFromDate datetime NOT NULL, ToValue float NOT NULL, Rabat float, ColumnInPriceList int);
INSERT INTO RabatOMTurnoverDates VALUES ('2024-03-01', 500, 7, 3);
INSERT INTO RabatOMTurnoverDates VALUES ('2024-01-01', 40, 1, 1);
INSERT INTO RabatOMTurnoverDates VALUES ('2024-01-01', 100, 2, 2);
INSERT INTO RabatOMTurnoverDates VALUES ('2024-03-01', 40, 3, 1);
INSERT INTO RabatOMTurnoverDates VALUES ('2024-03-01', 100, 4, 2);
INSERT INTO RabatOMTurnoverDates VALUES ('2024-04-01', 100, 9, 3);

CREATE TABLE KindPromoPriceLists (Code int NOT NULL PRIMARY KEY, FromDate datetime, ToDate datetime, ForAllPartners bit);
INSERT INTO KindPromoPriceLists VALUES (1, '2024-03-01', '2024-03-31', 0);
INSERT INTO KindPromoPriceLists VALUES (2, '2024-01-01', '2024-12-31', 1);

CREATE TABLE PartnersKindPPL (Customer int NOT NULL, KindPromoPriceList int NOT NULL);
INSERT INTO PartnersKindPPL VALUES (300, 1);

CREATE TABLE PromoPriceLists (SerialNumber int NOT NULL, KindPromoPriceList int NOT NULL, Price float);
INSERT INTO PromoPriceLists VALUES (7, 1, 8.5);
INSERT INTO PromoPriceLists VALUES (7, 2, 9.5);
