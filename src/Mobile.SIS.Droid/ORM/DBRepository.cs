/*
 * Owns one shared SQLite connection to sis.db3 in the personal folder and rebuilds the schema
 * whenever the stored schema version does not match VERSION. The first read of GetInstance runs
 * the protected constructor. It checks the VersionDB table and, on a mismatch or any error reading
 * it, calls DestruirTablas, opens a new connection on the same path and calls CrearTablas. The
 * connection sits in a static field, so every caller shares it. DestoyDB runs the same
 * drop-and-recreate sequence on demand.
 */
using System;
using System.IO;

using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Referencias;

namespace Mobile.SIS.Droid.ORM
{
  public  class DBRepository
    {



        protected DBRepository()
        {

            db = new SQLite.SQLiteConnection(dbPath, true);
            try
            {

                SQLite.TableQuery<VersionDB> consulta = db.Table<VersionDB>();
                Boolean equals = false;
                // The check passes if any stored row equals VERSION, and an empty table counts as
                // a mismatch.
                foreach (VersionDB Version in consulta)
                {
                    if (Version.Version == DBRepository.VERSION)
                        equals = true;

                }

                if (!equals)
                {
                    DestruirTablas(db);
                    // DestruirTablas deletes the database file, so a new connection is opened to
                    // get an empty file to build on.
                    db = new SQLite.SQLiteConnection(dbPath, true);
                    CrearTablas(db);
                }
            }
            catch
            {
                // Reading VersionDB throws when that table does not exist, for example on a fresh
                // install, so that case also ends in a full rebuild.
                DestruirTablas(db);
                db = new SQLite.SQLiteConnection(dbPath, true);
                CrearTablas(db);
            }
        }


        private static DBRepository repo = null;

        private static SQLite.SQLiteConnection db;
        static string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "sis.db3");
        /// <summary>
        /// Any stored version other than this one makes the constructor wipe and rebuild the
        /// database, which also discards rows queued in SugerenciaAdjunto.
        /// </summary>
        private static string VERSION = "5";


        public static SQLite.SQLiteConnection GetInstance
        {
            get {

                // The constructor runs once, and later reads return the same static connection.
                if (repo == null)
                {

                    repo = new DBRepository();

                }

                return repo.GetDB;
            }


        }


        public static void DestoyDB()
        {

            DestruirTablas(db);
            db = new SQLite.SQLiteConnection(dbPath, true);
            CrearTablas(db);
        }

        protected static Boolean DestruirTablas(SQLite.SQLiteConnection db)
        {

            try
            {


                // Tables are dropped in this order. An exception stops the remaining drops and the
                // file delete, the empty catch swallows it, and the method returns true either
                // way.
                db.DropTable<Usuario>();
                db.DropTable<Entidad>();
                db.DropTable<Centro>();
                db.DropTable<Rol>();
                db.DropTable<Sector>();


                //SugerenciasDet
                db.DropTable<Mobile.SIS.Droid.Entidades.Seguimientos.SugerenciaAdjunto>();
             

                db.DropTable<VersionDB>();
                File.Delete(dbPath);
            }
            catch
            {

            }

            return true;

        }

        protected static Boolean CrearTablas(SQLite.SQLiteConnection db)
        {
            try
            {

                // Usuario is created by hand first so that it gets NOT NULL columns and IdUsuario
                // as its primary key. The following CreateTable<Usuario> finds the table already
                // there and only adds any mapped columns that this statement lacks.
                db.Execute(string.Format("CREATE TABLE {0} ( {1} INTEGER NOT NULL ,{2} TEXT NOT NULL ,{3} TEXT NOT NULL, {4} TEXT NOT NULL, {5} INTEGER NOT NULL, {6} INTEGER NOT NULL, {7} INTEGER NOT NULL, {8} INTEGER NOT NULL, {9} TEXT NOT NULL,  PRIMARY KEY ({1})  )",
               "Usuario", "IdUsuario", "UserName", "Nombre", "Email", "IdEntidad", "IdCentro", "IdSector", "IdRol", "TokenSession"));
                db.CreateTable<Usuario>();

                db.CreateTable<Entidad>();
                db.CreateTable<Centro>();
                db.CreateTable<Rol>();
                db.CreateTable<Sector>();
                // SugerenciaAdjunto gets a composite key of IdSugerenciaDet, IdSugerencia and
                // Posicion, the same three columns that ServicioEnviarRespuesta deletes by after
                // an upload.
                db.Execute(string.Format("CREATE TABLE {0} ( {1} INTEGER NOT NULL ,{2} INTEGER NOT NULL ,{3} INTEGER NOT NULL, {4} TEXT NOT NULL,  PRIMARY KEY ({1} , {2} , {3})  )",
               "SugerenciaAdjunto", "IdSugerenciaDet", "IdSugerencia", "Posicion","PathFile"));
               
                db.CreateTable<Mobile.SIS.Droid.Entidades.Seguimientos.SugerenciaAdjunto>();
               


                // The version row is written last. If an earlier step throws, the catch skips it,
                // so the next start finds no matching version and rebuilds again.
                db.CreateTable<VersionDB>();
                VersionDB VersionNum = new VersionDB();
                VersionNum.Version = VERSION;
                db.InsertOrReplace(VersionNum);



            }
            catch
            {
            }



            return true;

        }





        protected SQLite.SQLiteConnection GetDB
        {

            get { return db; }

        }
    }
}
