-- Seed for the SQL Server stand-in, run after budget.sql: leaves the budget-year parameter empty.
UPDATE Parameters SET Value = '' WHERE InModule = 10 AND Number = 1;
