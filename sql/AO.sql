-- Schema AO: templates, users and the templates each user may run.
-- Logins and passwords are stored as the program sends them (AES text).
CREATE SCHEMA AO
GO
CREATE TABLE AO.PRP_Excel2SQL_Queries (
    Preg_Id int IDENTITY(1,1) NOT NULL,
    Preg_Name varchar(255) NOT NULL,
    Preg_TextReg varchar(max) NULL,
    Preg_CreateData datetime NULL,
    Preg_ModData datetime NULL,
    Preg_User varchar(128) NULL,
    Preg_SPID int NULL
)
GO
CREATE TABLE AO.Uzytkownicy (
    Id int IDENTITY(1,1) NOT NULL,
    Login varchar(256) NOT NULL,
    Password varchar(256) NOT NULL,
    IsSuperUser bit NOT NULL
)
GO
CREATE TABLE AO.UzytkownicySzablony (
    UserId int NOT NULL,
    SzablonId int NOT NULL
)
GO
CREATE OR ALTER PROCEDURE AO.ExcelWyswietlUserow
AS
SELECT Id, Login, Password, IsSuperUser FROM AO.Uzytkownicy ORDER BY Id
GO
CREATE OR ALTER PROCEDURE AO.ExcelDodajUsera @login varchar(256), @haslo varchar(256)
AS
INSERT INTO AO.Uzytkownicy (Login, Password, IsSuperUser) VALUES (@login, @haslo, 0)
GO
CREATE OR ALTER PROCEDURE AO.ExcelDodajAdmina @login varchar(256), @password varchar(256)
AS
INSERT INTO AO.Uzytkownicy (Login, Password, IsSuperUser) VALUES (@login, @password, 1)
GO
CREATE OR ALTER PROCEDURE AO.ExcelZmienUsera @Id int, @nowyLogin varchar(256), @noweHaslo varchar(256)
AS
UPDATE AO.Uzytkownicy SET Login = @nowyLogin, Password = @noweHaslo WHERE Id = @Id
GO
CREATE OR ALTER PROCEDURE AO.ExcelUsunUsera @Id int
AS
DELETE FROM AO.UzytkownicySzablony WHERE UserId = @Id;
DELETE FROM AO.Uzytkownicy WHERE Id = @Id
GO
CREATE OR ALTER PROCEDURE AO.ExcelSprawdzCzyUzytkownikIstnieje @user varchar(256), @exist bit OUTPUT
AS
SET @exist = CASE WHEN EXISTS (SELECT 1 FROM AO.Uzytkownicy WHERE Login = @user) THEN 1 ELSE 0 END
GO
-- @result is the user's Id; it stays NULL when login and password don't match.
CREATE OR ALTER PROCEDURE AO.ExcelLogowanie @login varchar(256), @password varchar(256), @result int OUTPUT, @isAdmin bit OUTPUT
AS
SELECT @result = Id, @isAdmin = IsSuperUser FROM AO.Uzytkownicy WHERE Login = @login AND Password = @password
GO
CREATE OR ALTER PROCEDURE AO.ExcelDodajSzablonDlaUsera @userId int, @szablonId int
AS
INSERT INTO AO.UzytkownicySzablony (UserId, SzablonId) VALUES (@userId, @szablonId)
GO
CREATE OR ALTER PROCEDURE AO.ExcelUsunSzablonDlaUsera @userId int, @szablonId int
AS
DELETE FROM AO.UzytkownicySzablony WHERE UserId = @userId AND SzablonId = @szablonId
GO
CREATE OR ALTER PROCEDURE AO.ExcelWyswietlWszystkieSzablonyUsera @userId int
AS
SELECT SzablonId FROM AO.UzytkownicySzablony WHERE UserId = @userId
GO
-- An administrator may use every template, any other user the ones assigned to them.
CREATE OR ALTER PROCEDURE AO.ExcelWyswietlNazwySzablonow @userId int
AS
SELECT q.Preg_Name FROM AO.PRP_Excel2SQL_Queries q
WHERE EXISTS (SELECT 1 FROM AO.Uzytkownicy u WHERE u.Id = @userId AND u.IsSuperUser = 1)
   OR q.Preg_Id IN (SELECT s.SzablonId FROM AO.UzytkownicySzablony s WHERE s.UserId = @userId)
ORDER BY q.Preg_Name
GO
CREATE OR ALTER PROCEDURE AO.ExcelWyswietlZawartoscSzablonu @szablonName varchar(255), @result varchar(max) OUTPUT
AS
SET @result = (SELECT Preg_TextReg FROM AO.PRP_Excel2SQL_Queries WHERE Preg_Name = @szablonName)
GO
