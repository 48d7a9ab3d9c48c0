using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;

namespace Tests.nsDBView
{
    // Folders and process databases for the viewer's tests, and a closer for the message boxes its code shows.
    static class DBView
    {
        // The viewer keeps its files beside the program (Assembly.GetEntryAssembly), which the test host's domain
        // lacks: a program that does nothing, run once here, becomes that entry assembly, in a folder of its own.
        public static readonly string program_folder;

        static DBView()
        {
            program_folder = start_program();
        }

        static string start_program()
        {
            if( Assembly.GetEntryAssembly() == null )
            {
                string strFolder = new_folder();
                AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly( new AssemblyName( "DBViewHost" ), AssemblyBuilderAccess.Save, strFolder );
                TypeBuilder type = assembly.DefineDynamicModule( "DBViewHost", "DBViewHost.exe" ).DefineType( "Program" );
                MethodBuilder main = type.DefineMethod( "Main", MethodAttributes.Public | MethodAttributes.Static, typeof( void ), Type.EmptyTypes );
                main.GetILGenerator().Emit( OpCodes.Ret );
                type.CreateType();
                assembly.SetEntryPoint( main );
                assembly.Save( "DBViewHost.exe" );
                AppDomain.CurrentDomain.ExecuteAssembly( Path.Combine( strFolder, "DBViewHost.exe" ) );
            }
            return Path.GetDirectoryName( Assembly.GetEntryAssembly().Location );
        }

        public static string new_folder()
        {
            return Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "dbview_" + Guid.NewGuid().ToString( "N" ) ) ).FullName;
        }

        // an .mdb (a SQLite file for the ODBC stand-in) made by the given statements, each with its parameters
        public static string create_mdb( params object[][] statements )
        {
            string strFile = Path.Combine( new_folder(), "process.mdb" );
            File.WriteAllBytes( strFile, new byte[0] );
            using( OdbcConnection connection = new OdbcConnection( "Driver={Microsoft Access Driver (*.mdb)};DBQ=" + strFile ) )
            {
                connection.Open();
                foreach( object[] statement in statements )
                    using( OdbcCommand command = new OdbcCommand( (string)statement[0], connection ) )
                    {
                        foreach( object value in statement.Skip( 1 ) )
                            command.Parameters.AddWithValue( "?", value );
                        command.ExecuteNonQuery();
                    }
            }
            return strFile;
        }

        // runs the call, closing each message box it opens; returns the boxes' captions
        public static List<string> closing_dialogs( Action call )
        {
            List<string> captions = new List<string>();
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            using( Timer timer = new Timer { Interval = 50 } )
            {
                timer.Tick += ( sender, e ) =>
                {
                    foreach( Form form in Application.OpenForms.Cast<Form>().Except( before ).ToArray() )
                    {
                        captions.Add( form.Text );
                        form.Close();
                    }
                };
                timer.Start();
                call();
            }
            return captions;
        }
    }
}
