/*
 * Holds the single, process-wide database context: its one instance registers the SQLite provider
 * and connection string, then hands out one DbManager for the whole process, created on first use
 * and set to log every query and every failed operation. InitDataBase must be called after
 * construction. On a database file that did not exist when the instance was built, it runs the
 * schema script and seeds the racer list. On every run, it then tries the column additions and
 * upserts the standard car classes. Dispose closes and releases every DbManager created so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using GardeRio.Common.Log;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.Properties;

namespace GardeRio.RaceManager.Core.Core
{
    /// <summary>
    /// Sealed with a private constructor, so the only instance is the one created for _instance;
    /// all state below is shared by every caller of Instance.
    /// </summary>
    public sealed class GlobalContext : IDisposable
    {
        // ReSharper disable once InconsistentNaming
        private static readonly GlobalContext _instance = new GlobalContext();
        /// <summary>
        /// Column additions attempted on every start. Each one is tried again on each run, and on a
        /// database that already has the column the statement fails and AlterDataBase ignores that
        /// failure, so entries here must be harmless to repeat.
        /// </summary>
        private static readonly List<string> _alterDataBase = new List<string>
        {
            "ALTER TABLE cm1carclassracers ADD COLUMN ccr_position integer;",
            "ALTER TABLE cm1carclassracers ADD COLUMN ccr_teamposition integer;"
        };
        /// <summary>
        /// Keyed by context ID, which is always 0 (every thread shared context 0 on .NET Framework),
        /// so the process has one DbManager; entries are only added by the DbManager getter and are
        /// closed in Dispose.
        /// </summary>
        private readonly Dictionary<int, DbManager> _dbManagers;

        /// <summary>
        /// True when a database file is known to exist: taken from the file check in the
        /// constructor and set again once InitDataBase has built the schema, so a second
        /// InitDataBase call in the same run skips schema creation and seeding.
        /// </summary>
        public bool NoEmptyBase { get; set; }

        private GlobalContext()
        {
            // The existence check is taken before any connection is opened; with
            // FailIfMissing=false, SQLite creates the file on first open, so a later check would
            // always find a file and the schema would never be created.
            FileInfo fileInfo = new FileInfo(@"RaceManager.db3");
            NoEmptyBase = fileInfo.Exists;

            // Provider and connection string are registered in BLToolkit's static configuration
            // here, and this happens once because the constructor only runs for the single static
            // instance.
            DbManager.AddDataProvider(new SQLiteDataProvider());
            DbManager.AddConnectionString("SQLite", "ApplicationServices", "Data Source=RaceManager.db3;Password=YOUR_DB_PASSWORD;Pooling=true;FailIfMissing=false;New=True;Cache Size=2000;");

            _dbManagers = new Dictionary<int, DbManager>();
            // Set to Debug, the level at which the handlers in the DbManager getter write each
            // executed query.
            LogManager.MaxLogLevel = LogLevel.Debug;
            ApplicationName = "CompetitionManager";
        }

        /// <summary>
        /// The field is filled during type initialization, which the runtime performs once, so
        /// every caller receives the same object.
        /// </summary>
        public static GlobalContext Instance => _instance;

        public DbManager DbManager
        {
            get
            {
                // Every thread uses context 0, so all calls get the same cached DbManager.
                int currentContextId = 0;
                if (!_dbManagers.ContainsKey(currentContextId))
                {
                    // Created only on the first request from this context; later requests return
                    // the cached instance, which is kept until Dispose.
                    DbManager dbManager = new DbManager();

                    #region Формируем события для сообщения о запросе базы данных
                    //Все запросы к данным будут логгироваться с помощью этого обработчика
                    dbManager.AfterOperation += delegate
                    {
                        // The delegate captures the local dbManager, so the handler logs the last
                        // query of that instance.
                        LogManager.Log(LogLevel.Debug, "Запроса к БД", dbManager.LastQuery);
                    };

                    //Если возникает ошибка при выполнении запроса к базе данных, то об ошибке сообщится с помошью этого обработчика
                    dbManager.OperationException += delegate(object sender, OperationExceptionEventArgs e)
                    {
                        // Only the exception message is written, at Error level.
                        LogManager.Log(LogLevel.Error, "Ошибка при выполнении запроса к БД", e.Exception.Message);
                    };

                    #endregion

                    // Cached under the context ID so the next call skips creation and returns the
                    // same instance.
                    _dbManagers[currentContextId] = dbManager;
                }
                return _dbManagers[currentContextId];
            }
        }

        public string ApplicationName { get; set; }

        public void Dispose()
        {
            // Each cached DbManager is closed and then disposed; the dictionary itself is not
            // cleared, so the same instances remain in it afterwards.
            foreach (DbManager dbManager in _dbManagers.Values)
            {
                dbManager.Close();
                dbManager.Dispose();
            }
        }

        /// <summary>
        /// The order of steps matters: the schema must exist before the ALTER statements run
        /// against its tables, and the tables must exist before car classes are looked up and
        /// saved. Calling it again in the same run only repeats the ALTER attempts and the car
        /// class upserts.
        /// </summary>
        public void InitDataBase()
        {
            if (!NoEmptyBase)
            {
                // Resources.dbSchema is sent as one command that creates the tables of a brand-new
                // database; it runs only when the file was absent when the instance was built.
                DbManager.SetCommand(Resources.dbSchema).ExecuteNonQuery();
                // Seeding follows the schema because the racer rows need its tables.
                AddRacers();
                NoEmptyBase = true;
            }

            // Runs for new and existing databases alike, so an older file gains the added columns,
            // while a file that already has them only produces failures that are ignored.
            AlterDataBase();

            // Each class is matched by its code and its description overwritten, so these five
            // exist after every start, and a description edited elsewhere is reset to the value
            // given here.
            SetCarclass("Prod32", "Production 1/32");
            SetCarclass("Prod24", "Production 1/24");
            SetCarclass("ES32", "ES-32");
            SetCarclass("F132", "F1-32");
            SetCarclass("ES24", "ES-24");
        }

        /// <summary>
        /// Each statement runs on its own, so one that fails, for example because its column is
        /// already present, does not stop the next from being tried.
        /// </summary>
        private void AlterDataBase()
        {
            foreach (var sqlScript in _alterDataBase)
            {
                // An ADD COLUMN for a column that already exists raises an error; catching it here
                // lets startup continue on databases that were already updated.
                try
                {
                    DbManager.SetCommand(sqlScript).ExecuteNonQuery();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Seeds 231 racers whose name and nick are the same numbered label and whose rating equals
        /// that number, e.g. the fifth call stores rating 5. It is only reached for a newly created
        /// database, so an existing racer list is not seeded again.
        /// </summary>
        private static void AddRacers()
        {
            AddRacer("Гонщик 1", "Гонщик 1", 1);
            AddRacer("Гонщик 2", "Гонщик 2", 2);
            AddRacer("Гонщик 3", "Гонщик 3", 3);
            AddRacer("Гонщик 4", "Гонщик 4", 4);
            AddRacer("Гонщик 5", "Гонщик 5", 5);
            AddRacer("Гонщик 6", "Гонщик 6", 6);
            AddRacer("Гонщик 7", "Гонщик 7", 7);
            AddRacer("Гонщик 8", "Гонщик 8", 8);
            AddRacer("Гонщик 9", "Гонщик 9", 9);
            AddRacer("Гонщик 10", "Гонщик 10", 10);
            AddRacer("Гонщик 11", "Гонщик 11", 11);
            AddRacer("Гонщик 12", "Гонщик 12", 12);
            AddRacer("Гонщик 13", "Гонщик 13", 13);
            AddRacer("Гонщик 14", "Гонщик 14", 14);
            AddRacer("Гонщик 15", "Гонщик 15", 15);
            AddRacer("Гонщик 16", "Гонщик 16", 16);
            AddRacer("Гонщик 17", "Гонщик 17", 17);
            AddRacer("Гонщик 18", "Гонщик 18", 18);
            AddRacer("Гонщик 19", "Гонщик 19", 19);
            AddRacer("Гонщик 20", "Гонщик 20", 20);
            AddRacer("Гонщик 21", "Гонщик 21", 21);
            AddRacer("Гонщик 22", "Гонщик 22", 22);
            AddRacer("Гонщик 23", "Гонщик 23", 23);
            AddRacer("Гонщик 24", "Гонщик 24", 24);
            AddRacer("Гонщик 25", "Гонщик 25", 25);
            AddRacer("Гонщик 26", "Гонщик 26", 26);
            AddRacer("Гонщик 27", "Гонщик 27", 27);
            AddRacer("Гонщик 28", "Гонщик 28", 28);
            AddRacer("Гонщик 29", "Гонщик 29", 29);
            AddRacer("Гонщик 30", "Гонщик 30", 30);
            AddRacer("Гонщик 31", "Гонщик 31", 31);
            AddRacer("Гонщик 32", "Гонщик 32", 32);
            AddRacer("Гонщик 33", "Гонщик 33", 33);
            AddRacer("Гонщик 34", "Гонщик 34", 34);
            AddRacer("Гонщик 35", "Гонщик 35", 35);
            AddRacer("Гонщик 36", "Гонщик 36", 36);
            AddRacer("Гонщик 37", "Гонщик 37", 37);
            AddRacer("Гонщик 38", "Гонщик 38", 38);
            AddRacer("Гонщик 39", "Гонщик 39", 39);
            AddRacer("Гонщик 40", "Гонщик 40", 40);
            AddRacer("Гонщик 41", "Гонщик 41", 41);
            AddRacer("Гонщик 42", "Гонщик 42", 42);
            AddRacer("Гонщик 43", "Гонщик 43", 43);
            AddRacer("Гонщик 44", "Гонщик 44", 44);
            AddRacer("Гонщик 45", "Гонщик 45", 45);
            AddRacer("Гонщик 46", "Гонщик 46", 46);
            AddRacer("Гонщик 47", "Гонщик 47", 47);
            AddRacer("Гонщик 48", "Гонщик 48", 48);
            AddRacer("Гонщик 49", "Гонщик 49", 49);
            AddRacer("Гонщик 50", "Гонщик 50", 50);
            AddRacer("Гонщик 51", "Гонщик 51", 51);
            AddRacer("Гонщик 52", "Гонщик 52", 52);
            AddRacer("Гонщик 53", "Гонщик 53", 53);
            AddRacer("Гонщик 54", "Гонщик 54", 54);
            AddRacer("Гонщик 55", "Гонщик 55", 55);
            AddRacer("Гонщик 56", "Гонщик 56", 56);
            AddRacer("Гонщик 57", "Гонщик 57", 57);
            AddRacer("Гонщик 58", "Гонщик 58", 58);
            AddRacer("Гонщик 59", "Гонщик 59", 59);
            AddRacer("Гонщик 60", "Гонщик 60", 60);
            AddRacer("Гонщик 61", "Гонщик 61", 61);
            AddRacer("Гонщик 62", "Гонщик 62", 62);
            AddRacer("Гонщик 63", "Гонщик 63", 63);
            AddRacer("Гонщик 64", "Гонщик 64", 64);
            AddRacer("Гонщик 65", "Гонщик 65", 65);
            AddRacer("Гонщик 66", "Гонщик 66", 66);
            AddRacer("Гонщик 67", "Гонщик 67", 67);
            AddRacer("Гонщик 68", "Гонщик 68", 68);
            AddRacer("Гонщик 69", "Гонщик 69", 69);
            AddRacer("Гонщик 70", "Гонщик 70", 70);
            AddRacer("Гонщик 71", "Гонщик 71", 71);
            AddRacer("Гонщик 72", "Гонщик 72", 72);
            AddRacer("Гонщик 73", "Гонщик 73", 73);
            AddRacer("Гонщик 74", "Гонщик 74", 74);
            AddRacer("Гонщик 75", "Гонщик 75", 75);
            AddRacer("Гонщик 76", "Гонщик 76", 76);
            AddRacer("Гонщик 77", "Гонщик 77", 77);
            AddRacer("Гонщик 78", "Гонщик 78", 78);
            AddRacer("Гонщик 79", "Гонщик 79", 79);
            AddRacer("Гонщик 80", "Гонщик 80", 80);
            AddRacer("Гонщик 81", "Гонщик 81", 81);
            AddRacer("Гонщик 82", "Гонщик 82", 82);
            AddRacer("Гонщик 83", "Гонщик 83", 83);
            AddRacer("Гонщик 84", "Гонщик 84", 84);
            AddRacer("Гонщик 85", "Гонщик 85", 85);
            AddRacer("Гонщик 86", "Гонщик 86", 86);
            AddRacer("Гонщик 87", "Гонщик 87", 87);
            AddRacer("Гонщик 88", "Гонщик 88", 88);
            AddRacer("Гонщик 89", "Гонщик 89", 89);
            AddRacer("Гонщик 90", "Гонщик 90", 90);
            AddRacer("Гонщик 91", "Гонщик 91", 91);
            AddRacer("Гонщик 92", "Гонщик 92", 92);
            AddRacer("Гонщик 93", "Гонщик 93", 93);
            AddRacer("Гонщик 94", "Гонщик 94", 94);
            AddRacer("Гонщик 95", "Гонщик 95", 95);
            AddRacer("Гонщик 96", "Гонщик 96", 96);
            AddRacer("Гонщик 97", "Гонщик 97", 97);
            AddRacer("Гонщик 98", "Гонщик 98", 98);
            AddRacer("Гонщик 99", "Гонщик 99", 99);
            AddRacer("Гонщик 100", "Гонщик 100", 100);
            AddRacer("Гонщик 101", "Гонщик 101", 101);
            AddRacer("Гонщик 102", "Гонщик 102", 102);
            AddRacer("Гонщик 103", "Гонщик 103", 103);
            AddRacer("Гонщик 104", "Гонщик 104", 104);
            AddRacer("Гонщик 105", "Гонщик 105", 105);
            AddRacer("Гонщик 106", "Гонщик 106", 106);
            AddRacer("Гонщик 107", "Гонщик 107", 107);
            AddRacer("Гонщик 108", "Гонщик 108", 108);
            AddRacer("Гонщик 109", "Гонщик 109", 109);
            AddRacer("Гонщик 110", "Гонщик 110", 110);
            AddRacer("Гонщик 111", "Гонщик 111", 111);
            AddRacer("Гонщик 112", "Гонщик 112", 112);
            AddRacer("Гонщик 113", "Гонщик 113", 113);
            AddRacer("Гонщик 114", "Гонщик 114", 114);
            AddRacer("Гонщик 115", "Гонщик 115", 115);
            AddRacer("Гонщик 116", "Гонщик 116", 116);
            AddRacer("Гонщик 117", "Гонщик 117", 117);
            AddRacer("Гонщик 118", "Гонщик 118", 118);
            AddRacer("Гонщик 119", "Гонщик 119", 119);
            AddRacer("Гонщик 120", "Гонщик 120", 120);
            AddRacer("Гонщик 121", "Гонщик 121", 121);
            AddRacer("Гонщик 122", "Гонщик 122", 122);
            AddRacer("Гонщик 123", "Гонщик 123", 123);
            AddRacer("Гонщик 124", "Гонщик 124", 124);
            AddRacer("Гонщик 125", "Гонщик 125", 125);
            AddRacer("Гонщик 126", "Гонщик 126", 126);
            AddRacer("Гонщик 127", "Гонщик 127", 127);
            AddRacer("Гонщик 128", "Гонщик 128", 128);
            AddRacer("Гонщик 129", "Гонщик 129", 129);
            AddRacer("Гонщик 130", "Гонщик 130", 130);
            AddRacer("Гонщик 131", "Гонщик 131", 131);
            AddRacer("Гонщик 132", "Гонщик 132", 132);
            AddRacer("Гонщик 133", "Гонщик 133", 133);
            AddRacer("Гонщик 134", "Гонщик 134", 134);
            AddRacer("Гонщик 135", "Гонщик 135", 135);
            AddRacer("Гонщик 136", "Гонщик 136", 136);
            AddRacer("Гонщик 137", "Гонщик 137", 137);
            AddRacer("Гонщик 138", "Гонщик 138", 138);
            AddRacer("Гонщик 139", "Гонщик 139", 139);
            AddRacer("Гонщик 140", "Гонщик 140", 140);
            AddRacer("Гонщик 141", "Гонщик 141", 141);
            AddRacer("Гонщик 142", "Гонщик 142", 142);
            AddRacer("Гонщик 143", "Гонщик 143", 143);
            AddRacer("Гонщик 144", "Гонщик 144", 144);
            AddRacer("Гонщик 145", "Гонщик 145", 145);
            AddRacer("Гонщик 146", "Гонщик 146", 146);
            AddRacer("Гонщик 147", "Гонщик 147", 147);
            AddRacer("Гонщик 148", "Гонщик 148", 148);
            AddRacer("Гонщик 149", "Гонщик 149", 149);
            AddRacer("Гонщик 150", "Гонщик 150", 150);
            AddRacer("Гонщик 151", "Гонщик 151", 151);
            AddRacer("Гонщик 152", "Гонщик 152", 152);
            AddRacer("Гонщик 153", "Гонщик 153", 153);
            AddRacer("Гонщик 154", "Гонщик 154", 154);
            AddRacer("Гонщик 155", "Гонщик 155", 155);
            AddRacer("Гонщик 156", "Гонщик 156", 156);
            AddRacer("Гонщик 157", "Гонщик 157", 157);
            AddRacer("Гонщик 158", "Гонщик 158", 158);
            AddRacer("Гонщик 159", "Гонщик 159", 159);
            AddRacer("Гонщик 160", "Гонщик 160", 160);
            AddRacer("Гонщик 161", "Гонщик 161", 161);
            AddRacer("Гонщик 162", "Гонщик 162", 162);
            AddRacer("Гонщик 163", "Гонщик 163", 163);
            AddRacer("Гонщик 164", "Гонщик 164", 164);
            AddRacer("Гонщик 165", "Гонщик 165", 165);
            AddRacer("Гонщик 166", "Гонщик 166", 166);
            AddRacer("Гонщик 167", "Гонщик 167", 167);
            AddRacer("Гонщик 168", "Гонщик 168", 168);
            AddRacer("Гонщик 169", "Гонщик 169", 169);
            AddRacer("Гонщик 170", "Гонщик 170", 170);
            AddRacer("Гонщик 171", "Гонщик 171", 171);
            AddRacer("Гонщик 172", "Гонщик 172", 172);
            AddRacer("Гонщик 173", "Гонщик 173", 173);
            AddRacer("Гонщик 174", "Гонщик 174", 174);
            AddRacer("Гонщик 175", "Гонщик 175", 175);
            AddRacer("Гонщик 176", "Гонщик 176", 176);
            AddRacer("Гонщик 177", "Гонщик 177", 177);
            AddRacer("Гонщик 178", "Гонщик 178", 178);
            AddRacer("Гонщик 179", "Гонщик 179", 179);
            AddRacer("Гонщик 180", "Гонщик 180", 180);
            AddRacer("Гонщик 181", "Гонщик 181", 181);
            AddRacer("Гонщик 182", "Гонщик 182", 182);
            AddRacer("Гонщик 183", "Гонщик 183", 183);
            AddRacer("Гонщик 184", "Гонщик 184", 184);
            AddRacer("Гонщик 185", "Гонщик 185", 185);
            AddRacer("Гонщик 186", "Гонщик 186", 186);
            AddRacer("Гонщик 187", "Гонщик 187", 187);
            AddRacer("Гонщик 188", "Гонщик 188", 188);
            AddRacer("Гонщик 189", "Гонщик 189", 189);
            AddRacer("Гонщик 190", "Гонщик 190", 190);
            AddRacer("Гонщик 191", "Гонщик 191", 191);
            AddRacer("Гонщик 192", "Гонщик 192", 192);
            AddRacer("Гонщик 193", "Гонщик 193", 193);
            AddRacer("Гонщик 194", "Гонщик 194", 194);
            AddRacer("Гонщик 195", "Гонщик 195", 195);
            AddRacer("Гонщик 196", "Гонщик 196", 196);
            AddRacer("Гонщик 197", "Гонщик 197", 197);
            AddRacer("Гонщик 198", "Гонщик 198", 198);
            AddRacer("Гонщик 199", "Гонщик 199", 199);
            AddRacer("Гонщик 200", "Гонщик 200", 200);
            AddRacer("Гонщик 201", "Гонщик 201", 201);
            AddRacer("Гонщик 202", "Гонщик 202", 202);
            AddRacer("Гонщик 203", "Гонщик 203", 203);
            AddRacer("Гонщик 204", "Гонщик 204", 204);
            AddRacer("Гонщик 205", "Гонщик 205", 205);
            AddRacer("Гонщик 206", "Гонщик 206", 206);
            AddRacer("Гонщик 207", "Гонщик 207", 207);
            AddRacer("Гонщик 208", "Гонщик 208", 208);
            AddRacer("Гонщик 209", "Гонщик 209", 209);
            AddRacer("Гонщик 210", "Гонщик 210", 210);
            AddRacer("Гонщик 211", "Гонщик 211", 211);
            AddRacer("Гонщик 212", "Гонщик 212", 212);
            AddRacer("Гонщик 213", "Гонщик 213", 213);
            AddRacer("Гонщик 214", "Гонщик 214", 214);
            AddRacer("Гонщик 215", "Гонщик 215", 215);
            AddRacer("Гонщик 216", "Гонщик 216", 216);
            AddRacer("Гонщик 217", "Гонщик 217", 217);
            AddRacer("Гонщик 218", "Гонщик 218", 218);
            AddRacer("Гонщик 219", "Гонщик 219", 219);
            AddRacer("Гонщик 220", "Гонщик 220", 220);
            AddRacer("Гонщик 221", "Гонщик 221", 221);
            AddRacer("Гонщик 222", "Гонщик 222", 222);
            AddRacer("Гонщик 223", "Гонщик 223", 223);
            AddRacer("Гонщик 224", "Гонщик 224", 224);
            AddRacer("Гонщик 225", "Гонщик 225", 225);
            AddRacer("Гонщик 226", "Гонщик 226", 226);
            AddRacer("Гонщик 227", "Гонщик 227", 227);
            AddRacer("Гонщик 228", "Гонщик 228", 228);
            AddRacer("Гонщик 229", "Гонщик 229", 229);
            AddRacer("Гонщик 230", "Гонщик 230", 230);
            AddRacer("Гонщик 231", "Гонщик 231", 231);
        }

        /// <summary>
        /// Builds one Racer through Racer.New, fills its name, nick and rating, and passes it to
        /// RacerHelper.Create to store it.
        /// </summary>
        private static void AddRacer(string name, string nick, int rating)
        {
            Racer racer = Racer.New();
            racer.Name = name;
            racer.Nick = nick;
            racer.Rating = rating;
            RacerHelper.Create(racer);
        }

        /// <summary>
        /// Upserts a car class by code: when GetByCode yields null, Carclass.New is used instead.
        /// On the first run, "Prod32" becomes a new row; on later runs the found row only has its
        /// description rewritten with "Production 1/32".
        /// </summary>
        private static void SetCarclass(string code, string name)
        {
            Carclass carclass = Carclass.GetByCode(code) ?? Carclass.New();
            // Assigned in both branches so that a newly created instance carries the code; for a
            // found row the value is unchanged.
            carclass.Code = code;
            carclass.Desc = name;
            CarclassHelper.Save(carclass);
        }
    }
}
