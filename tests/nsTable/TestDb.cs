/*
 * Test helpers for a scratch database: create gets a fresh temporary folder from new_folder, opens
 * a Database there, then runs CREATE TABLE through DbTable before returning it.
 */
using System;
using System.IO;
using ns_Db;

namespace Tests.nsTable
{
    // A new database file in a folder of its own, with the table Persoane.
    static class TestDb
    {
        public static string new_folder()
        {
            // N formats the GUID as 32 hex digits without hyphens, giving each call a distinct
            // folder name; the returned path ends with a directory separator.
            return Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "db_" + Guid.NewGuid().ToString( "N" ) ) ).FullName + Path.DirectorySeparatorChar;
        }

        public static Database create( Database.TYPE eType = Database.TYPE.MDB, string strName = "test.mdb" )
        {
            Database database = new Database( eType, new_folder(), strName, "", "" );
            new DbTable( database ).command( "CREATE TABLE Persoane ( ID COUNTER PRIMARY KEY, Cod TEXT(10), Nume TEXT(20), Varsta INTEGER, Nascut DATETIME, Activ YESNO )" );
            return database;
        }
    }
}
