-- Seed for the SQL Server stand-in: budgets and the budget-year parameter for SCElKol and BUDMONTH (group 1001).
CREATE TABLE Budgets (
  ForYear int NOT NULL,
  ForMonth smallint NOT NULL,
  CodeExpence int NOT NULL,
  ElementCode1 decimal(18,0),
  ElementCode2 decimal(18,0),
  Plan03 decimal(15,2),
  PlanCorr03 decimal(15,2)
);
INSERT INTO Budgets VALUES (2024, 1, 7, 10, 20, 300.00, 320.50);
INSERT INTO Budgets VALUES (2024, 1, 8, 10, 20, 900.00, 950.00);
INSERT INTO Budgets VALUES (2024, 2, 7, 10, 20, 400.00, 410.00);

CREATE TABLE Parameters (InModule int NOT NULL, Number int NOT NULL, Value nvarchar(255));
INSERT INTO Parameters VALUES (10, 1, '4');
INSERT INTO Parameters VALUES (2, 1, '3');
