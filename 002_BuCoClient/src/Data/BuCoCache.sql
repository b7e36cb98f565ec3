-- The client's log cache (BuCoCacheEntities). DbUtils.CreateIfNotExists runs this on an empty or
-- missing database; the model (BuCoCache.csdl/ssdl/msl) maps these tables.
CREATE TABLE IF NOT EXISTS BuCo (
    BuCoID TEXT NOT NULL PRIMARY KEY,
    FloorPlansVersion INTEGER NOT NULL,
    DBVersion INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS AppLog (
    AppLogID INTEGER PRIMARY KEY AUTOINCREMENT,
    BuCoID TEXT NOT NULL REFERENCES BuCo (BuCoID) ON DELETE CASCADE,
    TimeFrom DATETIME NULL,
    TimeTo DATETIME NULL,
    BuCoOffset INTEGER NOT NULL,
    BuCoConfigHash INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS AppLogLine (
    LogIndex INTEGER PRIMARY KEY AUTOINCREMENT,
    AppLogID INTEGER NOT NULL REFERENCES AppLog (AppLogID) ON DELETE CASCADE,
    ID TEXT NULL,
    TrackID INTEGER NOT NULL,
    Time DATETIME NOT NULL,
    Parameters TEXT NULL,
    FunctionID TEXT NULL
);
CREATE INDEX IF NOT EXISTS AppLogLine_Time ON AppLogLine (AppLogID, Time);
CREATE TABLE IF NOT EXISTS SensorLog (
    SensorLogID INTEGER PRIMARY KEY AUTOINCREMENT,
    BuCoID TEXT NOT NULL REFERENCES BuCo (BuCoID) ON DELETE CASCADE,
    SensorID TEXT NULL,
    LastTime DATETIME NULL,
    CurrentAverage REAL NULL,
    CurrentMax REAL NULL,
    CurrentMin REAL NULL,
    CurrentSamples INTEGER NULL,
    CurrentStart DATETIME NULL,
    CurrentErrors INTEGER NULL,
    SensorType INTEGER NULL
);
CREATE TABLE IF NOT EXISTS SensorLogLine (
    SensorLogID INTEGER NOT NULL REFERENCES SensorLog (SensorLogID) ON DELETE CASCADE,
    Time DATETIME NOT NULL,
    Average INTEGER NULL,
    Max INTEGER NULL,
    Min INTEGER NULL,
    PRIMARY KEY (SensorLogID, Time)
);
