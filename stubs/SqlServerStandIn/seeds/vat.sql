-- Seed for the SQL Server stand-in: VAT record heads and rows for the VH*/VR* words (groups 111, 112).
CREATE TABLE VATRecordsHead (RecordNumber int NOT NULL PRIMARY KEY, VAT decimal(15,2));
INSERT INTO VATRecordsHead VALUES (1234, 200.00);
INSERT INTO VATRecordsHead VALUES (1235, 80.00);

CREATE TABLE VATRecordsRows (RecordNumber int NOT NULL, RowNumber int NOT NULL, RowVAT decimal(15,2));
INSERT INTO VATRecordsRows VALUES (1234, 1, 50.00);
INSERT INTO VATRecordsRows VALUES (1234, 2, 150.00);
INSERT INTO VATRecordsRows VALUES (1235, 2, 80.00);
