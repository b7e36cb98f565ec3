-- The cities database LocationManager reads (CitiesEntities; model: Cities.csdl/ssdl/msl).
-- Cities.sqlite beside it is made from this script:  sqlite3 Cities.sqlite < Cities.sql
-- Coordinates in decimal degrees (north and east positive), elevation in metres, time zones by
-- their tz database name with the standard and daylight saving offsets in hours from UTC.
CREATE TABLE Country (
    ID TEXT NOT NULL PRIMARY KEY,
    Name TEXT NULL,
    NativeName TEXT NULL,
    ShowRegions BIT NULL
);
CREATE TABLE Region (
    CountryID TEXT NOT NULL REFERENCES Country (ID),
    RegionID TEXT NOT NULL,
    Name TEXT NULL,
    PRIMARY KEY (CountryID, RegionID)
);
CREATE TABLE TimeZone (
    Name TEXT NOT NULL PRIMARY KEY,
    UTCOffset REAL NULL,
    DSTOffset REAL NULL
);
CREATE TABLE City (
    ID INTEGER NOT NULL PRIMARY KEY,
    Name TEXT NULL,
    Latitude REAL NULL,
    Longitude REAL NULL,
    CountryID TEXT NULL REFERENCES Country (ID),
    RegionID TEXT NULL,
    Elevation INT NULL,
    TZ TEXT NULL REFERENCES TimeZone (Name)
);

INSERT INTO Country (ID, Name, NativeName, ShowRegions) VALUES
    ('DE', 'Germany', 'Deutschland', 0),
    ('FR', 'France', 'France', 0),
    ('GB', 'United Kingdom', 'United Kingdom', 0),
    ('NL', 'Netherlands', 'Nederland', 0),
    ('US', 'United States', 'United States', 1);

INSERT INTO Region (CountryID, RegionID, Name) VALUES
    ('DE', 'BE', 'Berlin'),
    ('DE', 'BY', 'Bayern'),
    ('DE', 'HH', 'Hamburg'),
    ('FR', 'ARA', 'Auvergne-Rhône-Alpes'),
    ('FR', 'IDF', 'Île-de-France'),
    ('FR', 'PAC', 'Provence-Alpes-Côte d''Azur'),
    ('GB', 'ENG', 'England'),
    ('GB', 'SCT', 'Scotland'),
    ('NL', 'NH', 'Noord-Holland'),
    ('NL', 'ZH', 'Zuid-Holland'),
    ('US', 'CA', 'California'),
    ('US', 'IL', 'Illinois'),
    ('US', 'MD', 'Maryland'),
    ('US', 'NY', 'New York');

INSERT INTO TimeZone (Name, UTCOffset, DSTOffset) VALUES
    ('America/Chicago', -6, -5),
    ('America/Los_Angeles', -8, -7),
    ('America/New_York', -5, -4),
    ('Europe/Amsterdam', 1, 2),
    ('Europe/Berlin', 1, 2),
    ('Europe/London', 0, 1),
    ('Europe/Paris', 1, 2);

INSERT INTO City (ID, Name, Latitude, Longitude, CountryID, RegionID, Elevation, TZ) VALUES
    (1, 'Berlin', 52.5200, 13.4050, 'DE', 'BE', 34, 'Europe/Berlin'),
    (2, 'München', 48.1351, 11.5820, 'DE', 'BY', 519, 'Europe/Berlin'),
    (3, 'Hamburg', 53.5511, 9.9937, 'DE', 'HH', 6, 'Europe/Berlin'),
    (4, 'Paris', 48.8566, 2.3522, 'FR', 'IDF', 35, 'Europe/Paris'),
    (5, 'Lyon', 45.7640, 4.8357, 'FR', 'ARA', 173, 'Europe/Paris'),
    (6, 'Marseille', 43.2965, 5.3698, 'FR', 'PAC', 12, 'Europe/Paris'),
    (7, 'London', 51.5074, -0.1278, 'GB', 'ENG', 11, 'Europe/London'),
    (8, 'Manchester', 53.4808, -2.2426, 'GB', 'ENG', 38, 'Europe/London'),
    (9, 'Edinburgh', 55.9533, -3.1883, 'GB', 'SCT', 47, 'Europe/London'),
    (10, 'Amsterdam', 52.3676, 4.9041, 'NL', 'NH', -2, 'Europe/Amsterdam'),
    (11, 'Rotterdam', 51.9244, 4.4777, 'NL', 'ZH', 0, 'Europe/Amsterdam'),
    (12, 'New York', 40.7128, -74.0060, 'US', 'NY', 10, 'America/New_York'),
    (13, 'Baltimore', 39.2904, -76.6122, 'US', 'MD', 10, 'America/New_York'),
    (14, 'Chicago', 41.8781, -87.6298, 'US', 'IL', 181, 'America/Chicago'),
    (15, 'Los Angeles', 34.0522, -118.2437, 'US', 'CA', 71, 'America/Los_Angeles');
