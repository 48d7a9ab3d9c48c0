-- The example process database, in its plainest form: the build makes Process/0000_00_00_00_00_00_ExempluProcess.mdb
-- (a SQLite file, which the ODBC stand-in stubs/accessodbc reads) from this text. One row a minute for 4 hours.
CREATE TABLE Process (dtDateTime DATETIME, Temperatura DOUBLE, Umiditate DOUBLE, Presiune DOUBLE);
WITH RECURSIVE m(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM m WHERE i < 239)
INSERT INTO Process SELECT datetime('2020-01-01 08:00:00', '+' || i || ' minutes'),
  60 + 15 * sin(i / 20.0), 40 + 10 * cos(i / 35.0), 20 + (i % 60) / 6.0 FROM m;
