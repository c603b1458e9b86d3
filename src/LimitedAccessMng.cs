/*
 * Keeps a record of update-check outcomes: the last success, the first and last failure, and a
 * per-day warning list. The record lives in an in-memory DataSet that initDB loads from a
 * password-protected zip in the user data folder, falling back to a backup copy when the main file
 * can't be opened. Each setter edits the DataSet and then calls save, which rewrites the zip's
 * "data" entry, so initDB must run before any other member. isLockedInDays counts down from the
 * first recorded failure, and isLocked combines that countdown with the warning count.
 * isValidSystemDate rejects a clock that is a day or more behind any stored date, and
 * setLastSuccess clears the failure fields and warnings.
 */
using System;
using System.Data;
using System.IO;

namespace QuabeLix.LiveUpdate
{
	/// <summary>
	/// SINGLETON used to manage the file containing info about the last success to check updates
    /// Used to verify the user to change date in order to beat the 15days lock ... ;)
	/// The file is stored in the user data folder.
	/// </summary>
	public sealed class LimitedAccessMng
	{
		/* ############ SINGLETON ############ */
		public LimitedAccessMng()
		{
		}
		/// <summary>
		/// Lazily creates one instance on first access; all state lives in static fields, so the
		/// instance itself carries none.
		/// </summary>
		public static LimitedAccessMng Instance
		{
			get
			{
				if (instance==null)
				{
					instance = new LimitedAccessMng();
				}         
				
				return instance;
			}
		}
        /* --- PUBLIC ---*/
        public static void ClearDB()
        {
            // clearWarning saves once, then setLastSuccess clears the warnings again and saves a
            // second time.
            clearWarning();
            setLastSuccess(DateTime.Now);
        }

        /// <summary>
        /// Drops the cached DataSet so that initDB, which only loads while dtInfo is null, reads
        /// the file again.
        /// </summary>
        public static void ResetDB()
        {
            dtInfo.Dispose();
            dtInfo = null;
            initDB();
        }
		#region --- Static --- 

		/* ############ static member ############ */
        private static string c_ACCESS_LOG = QuabeLix.Utils.GlobalPrefs.UserDataFolder + @"\AccessLog.*";
        /// <summary>
        /// Main archive; initDB copies it over the backup after each successful load.
        /// </summary>
        private static string c_ACCESS_LOG_File = QuabeLix.Utils.GlobalPrefs.UserDataFolder + @"\AccessLog.db";
        /// <summary>
        /// Backup archive; its name does not match the "AccessLog.*" pattern, so the directory
        /// search in initDB and save never picks it.
        /// </summary>
        private static string c_ACCESS_LOG_Last = QuabeLix.Utils.GlobalPrefs.UserDataFolder + @"\AccessLog_Last.db";
        private const string c_LASTACCESS_TABLE = "LASTACCESS";
        private const string c_ACCESSWARNING = "ACCESSWARNING";
        private const int numOfDaysToLock = 15;
        /// <summary>
        /// Shared by every method below; null until initDB runs, and each accessor dereferences it
        /// without a check.
        /// </summary>
        private static DataSet dtInfo = null;
        private static LimitedAccessMng instance = null;

		/// <summary>
		/// Load data from file
		/// </summary>
		public static void initDB ()
		{
			// Loads only once; later calls keep the data already in memory.
			if( dtInfo == null)
			{
				dtInfo = new DataSet();
                Chilkat.Zip zip = new Chilkat.Zip();
                zip.SetPassword(QuabeLix.Utils.GlobalPrefs.InfoLapi);

                // Takes the first file in the user data folder matching "AccessLog.*"; if none
                // exists, OpenZip is never attempted on it.
                string[] files = System.IO.Directory.GetFiles(Path.GetDirectoryName(c_ACCESS_LOG), Path.GetFileName(c_ACCESS_LOG));
                if (files.Length > 0 && zip.OpenZip(files[0]))
                {
                    // The whole record is stored as XML in a single entry named "data" inside the
                    // archive.
                    MemoryStream ms = new MemoryStream(zip.GetEntryByName("data").Inflate());
                    dtInfo.ReadXml(ms);
                    zip.CloseZip();
                    zip.Dispose();
                    // After a good read the main file is copied onto the backup, so the backup
                    // tracks the last archive that opened.
                    copyLogFile();

                }
                else
                {
                    zip = new Chilkat.Zip();
                    zip.SetPassword(QuabeLix.Utils.GlobalPrefs.InfoLapi);

                    // Second chance: reads the backup archive when no main file exists or the main
                    // file fails to open.
                    if (zip.OpenZip(c_ACCESS_LOG_Last))
                    {
                        MemoryStream ms = new MemoryStream(zip.GetEntryByName("data").Inflate());
                        dtInfo.ReadXml(ms);
                        zip.CloseZip();
                        zip.Dispose();
                        // Restores the main file from the backup, which gives save an archive to
                        // open later.
                        copyLastFile();
                    }
                    else
                    {
                        // Captures the library's error text before Dispose, then fails with the
                        // folder path so the caller sees which location was searched.
                        string sErr = zip.LastErrorText;
                        zip.Dispose();
                        throw new Exception("Error InitDB AccessLog : \n\r" + Path.GetDirectoryName(c_ACCESS_LOG) + "\n\r" + sErr);
                    }

                }
			}
		}

        /// <summary>
        /// Copy failures are swallowed, so a missing or locked file never stops initDB.
        /// </summary>
        private static void copyLogFile()
        {
            try
            {
                System.IO.File.Copy(c_ACCESS_LOG_File, c_ACCESS_LOG_Last, true);
            }
            catch { };
            
        }

        private static void copyLastFile()
        {
            try
            {
                System.IO.File.Copy(c_ACCESS_LOG_Last, c_ACCESS_LOG_File, true);
            }
            catch { };

        }


		/// <summary>
		/// Save data in file
		/// </summary>
		private static void save()
        {
            // Commits pending row edits so the DataSet written below holds no change tracking.
            dtInfo.AcceptChanges();

            Chilkat.Zip zip = new Chilkat.Zip();
            zip.SetPassword(QuabeLix.Utils.GlobalPrefs.InfoLapi);

            string[] files = System.IO.Directory.GetFiles(Path.GetDirectoryName(c_ACCESS_LOG), Path.GetFileName(c_ACCESS_LOG));
            // Needs an existing archive to rewrite; if none is found or it won't open, save throws
            // instead of creating one.
            if (files.Length > 0 && zip.OpenZip(files[0]))
            {
                Chilkat.ZipEntry entry = zip.GetEntryByName("data");

                MemoryStream ms = new MemoryStream();
                // Writing the schema lets ReadXml rebuild the table and column definitions,
                // including any primary key the file carries.
                dtInfo.WriteXml(ms, XmlWriteMode.WriteSchema);

                // Replaces only the "data" entry's contents; the archive is then rewritten with
                // password protection switched on.
                entry.ReplaceData(ms.ToArray());

                zip.PasswordProtect = true;
                zip.WriteZip();
                zip.CloseZip();
                zip.Dispose();
                // Grants users full control over the rewritten file.
                QuabeLix.Utils.FileUtils.SetUsersFullControl(files[0]);
            }
            else
            {
                string sErr = zip.LastErrorText;
                zip.Dispose();
                throw new Exception("Error Save AccessLog : \n\r" + Path.GetDirectoryName(c_ACCESS_LOG) + "\n\r" + sErr);

            }
		}



		/// <summary>
		/// Get value last success date to check product update.
		/// </summary>
		/// <remarks>
		/// if an empty string is returned, update has never be done.
		/// </remarks>
		public static string getLastSuccess ()
		{
            // Only row 0 is ever read or written; any later rows are ignored.
            if (dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
                return dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["DATESUCCESS"].ToString();
            else
                return "";
		}

		/// <summary>
		/// Set value last success date to check product update.
		/// </summary>
		public static void setLastSuccess (DateTime date)
		{
			// Updates row 0 when it exists; otherwise a new row is created with empty failure
			// fields.
			if( dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
            {
                // A table with fewer than three columns lacks FIRSTFAILDATE, so the column is
                // added before it is assigned below.
                if (dtInfo.Tables[c_LASTACCESS_TABLE].Columns.Count < 3)
                {
                    DataColumn ncol = new DataColumn("FIRSTFAILDATE", System.Type.GetType("System.String"));
                    dtInfo.Tables[c_LASTACCESS_TABLE].Columns.Add(ncol);
                }
                // Dates are stored as strings in XMLCulture, the same culture every Parse call
                // below uses.
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["DATESUCCESS"] = date.ToString(QuabeLix.Utils.XmlGenUtils.XMLCulture);
                // Reset the FailDate
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["DATEFAIL"] = "";
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["FIRSTFAILDATE"] = "";
            }
			else
			{
                DataRow rSettings = dtInfo.Tables[c_LASTACCESS_TABLE].NewRow();
				rSettings["DATESUCCESS"] = date.ToString(QuabeLix.Utils.XmlGenUtils.XMLCulture);
                rSettings["DATEFAIL"] = "";
                rSettings["FIRSTFAILDATE"] = "";
				dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Add( rSettings);
			}
            // A success clears the warning list as well as both failure dates, so isLockedInDays
            // starts a new countdown at the next failure.
            clearWarning();
			save();
		}

        /// <summary>
        /// Get value last failed date first time to check product update.
        /// </summary>
        /// <remarks>
        /// if an empty string is returned, no failure has been recorded.
        /// </remarks>
        public static string getFirstFailed()
        {
            // With fewer than three columns there is no FIRSTFAILDATE to read, so an empty string
            // stands for "never failed".
            if (dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
                if (dtInfo.Tables[c_LASTACCESS_TABLE].Columns.Count < 3 )
                    return "";
                else
                    return dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["FIRSTFAILDATE"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Set value first Failed date to check product update.
        /// </summary>
        public static void setFirstFail(DateTime date)
        {
            // Records the start of the lock countdown and blanks DATEFAIL.
            if (dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
            {
                if (dtInfo.Tables[c_LASTACCESS_TABLE].Columns.Count < 3)
                {
                    DataColumn ncol = new DataColumn("FIRSTFAILDATE", System.Type.GetType("System.String"));
                    dtInfo.Tables[c_LASTACCESS_TABLE].Columns.Add(ncol);
                }

                dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["FIRSTFAILDATE"] = date.ToString(QuabeLix.Utils.XmlGenUtils.XMLCulture);
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["DATEFAIL"] = "";
            }
            else
            {
                // A row created here has no DATESUCCESS, so getLastSuccess returns "" from the
                // DBNull value.
                DataRow rSettings = dtInfo.Tables[c_LASTACCESS_TABLE].NewRow();
                rSettings["FIRSTFAILDATE"] = date.ToString(QuabeLix.Utils.XmlGenUtils.XMLCulture);
                rSettings["DATEFAIL"] = "";
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Add(rSettings);
            }
            save();
        }


        /// <summary>
        /// Get value last failed date to check product update.
        /// </summary>
        /// <remarks>
        /// if an empty string is returned, no failure has been recorded.
        /// </remarks>
        public static string getLastFailed()
        {
            if (dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
                return dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["DATEFAIL"].ToString();
            else
                return "";
        }

        /// <summary>
        /// Set value last Failed date to check product update.
        /// </summary>
        public static void setLastFail(DateTime date)
        {
            // Unlike setFirstFail, this adds no FIRSTFAILDATE column and leaves the other fields
            // unchanged.
            if (dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
            {
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0]["DATEFAIL"] = date.ToString(QuabeLix.Utils.XmlGenUtils.XMLCulture);
            }
            else
            {
                DataRow rSettings = dtInfo.Tables[c_LASTACCESS_TABLE].NewRow();
                rSettings["DATEFAIL"] = date.ToString(QuabeLix.Utils.XmlGenUtils.XMLCulture);
                dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Add(rSettings);
            }
            save();
        }

        /// <summary>
        /// Get if already exist
        /// </summary>
        /// <returns></returns>
        public static Boolean FindWarning(DateTime date)
        {
            // Rows.Find looks up by primary key, which this code never creates, so the
            // ACCESSWARNING table must carry one from the loaded schema; keys use day precision.
            return (dtInfo.Tables[c_ACCESSWARNING].Rows.Find(date.ToString("yyyy/MM/dd", QuabeLix.Utils.XmlGenUtils.XMLCulture)) != null);
        }

        /// <summary>
        /// Set add warning list.
        /// </summary>
        public static void addWarning(DateTime date)
        {
            // Several warnings on the same day produce a single row, because the key is the date
            // without a time.
            if (!FindWarning(date))
            {
                DataRow rSettings = dtInfo.Tables[c_ACCESSWARNING].NewRow();
                rSettings["DATELOG"] = date.ToString("yyyy/MM/dd", QuabeLix.Utils.XmlGenUtils.XMLCulture);
                dtInfo.Tables[c_ACCESSWARNING].Rows.Add(rSettings);
                save();
            }
        }


        /// <summary>
        /// Each row is one distinct day with a warning.
        /// </summary>
        public static Int32 getCountWarning()
        {
            return dtInfo.Tables[c_ACCESSWARNING].Rows.Count;
        }

        /// <summary>
        /// Clear warning list.
        /// </summary>
        public static void clearWarning()
        {
            // Removes every row, then persists the empty list at once.
            dtInfo.Tables[c_ACCESSWARNING].Clear();
            save();
        }

        /// <summary>
        /// return the number of days left before the system is locked
        /// </summary>
        /// <returns></returns>
        public static int isLockedInDays()
        {
            // With no row at all the result is 0 days left.
            if (dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
            {
                DataRow row = dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0];
                TimeSpan tsDD;
                // DATESUCCESS must hold a parseable date here; DateTime.Parse throws
                // FormatException on an empty value.
                DateTime startDate = DateTime.Parse(getLastSuccess(), QuabeLix.Utils.XmlGenUtils.XMLCulture);
                // The first tentative date
                string firstFail = getFirstFailed();
                DateTime firtFailDate;
                // The first call after a failure stamps now as the first failure and saves it, so
                // the countdown starts from that call.
                if (firstFail.Length == 0)
                {
                    firtFailDate = DateTime.Now;
                    setFirstFail(firtFailDate);
                    tsDD = firtFailDate.Subtract(startDate);
                }
                else 
                    firtFailDate = DateTime.Parse(firstFail, QuabeLix.Utils.XmlGenUtils.XMLCulture);
                // Days elapsed since the first failure, regardless of which branch ran above.
                tsDD = System.DateTime.Now.Subtract(firtFailDate);

                // The cast truncates toward zero: a first failure 10.7 days ago gives 15 - 10 = 5;
                // one 20 days ago gives -5, clamped to 0.
                return Math.Max(numOfDaysToLock - (int)tsDD.TotalDays, 0);

            }
            else
                return 0;
        }

        public static bool isLocked()
        {
            // Locks only when no days remain and at least one warning day is recorded; reaching
            // zero days alone is not enough.
            return isLockedInDays() <= 0 && getCountWarning() >= 1;
        }

		/// <summary>
		/// return false if system date is invalid.
		/// </summary>
		public static bool isValidSystemDate ()
		{
			// Without a row there is no reference date, so the clock is treated as invalid.
			if( dtInfo.Tables[c_LASTACCESS_TABLE].Rows.Count > 0)
            {
                DataRow row = dtInfo.Tables[c_LASTACCESS_TABLE].Rows[0];
                DateTime startDate = DateTime.Parse(getLastSuccess(), QuabeLix.Utils.XmlGenUtils.XMLCulture);
                TimeSpan tsDD = System.DateTime.Now.Subtract(startDate);
                // A margin of one day: a stored time 8 hours ahead gives -0.33 and passes, while
                // one 25 hours ahead gives about -1.04 and fails.
                if (tsDD.TotalDays <= -1)
                    return false;
                // One check the FirstDate
                string firstFail = getFirstFailed();
                DateTime firtFailDate;
                if (firstFail.Length > 0)
                {
                    firtFailDate = DateTime.Parse(firstFail, QuabeLix.Utils.XmlGenUtils.XMLCulture);
                    tsDD = System.DateTime.Now.Subtract(firtFailDate);
                    if (tsDD.TotalDays <= -1)
                        return false;
                }

                // One check the LastDate
                string lastFail = getLastFailed();
                DateTime lastFailDate;
                if (lastFail.Length > 0)
                {
                    lastFailDate = DateTime.Parse(lastFail, QuabeLix.Utils.XmlGenUtils.XMLCulture);
                    tsDD = System.DateTime.Now.Subtract(lastFailDate);
                    if (tsDD.TotalDays <= -1)
                        return false;
                }


                // Every warning day must also lie no more than a day ahead of now.
                foreach (DataRow r in dtInfo.Tables[c_ACCESSWARNING].Rows)
                {
                    // DATELOG holds only a date, so it parses to midnight, and a warning logged
                    // today yields a non-negative span.
                    DateTime rowDate = DateTime.Parse(r["DATELOG"].ToString(), QuabeLix.Utils.XmlGenUtils.XMLCulture);
                    // The row can be valid for 1 day 
                    tsDD = System.DateTime.Now.Subtract(rowDate);
                    if (tsDD.TotalDays <= -1)
                        return false;
                }
                // Reached only when the last success, both failure dates and every warning date
                // are within the one-day margin.
                return true;
            }
            else
                return false;
		    
		}
		#endregion --- Static --- 
	}
}
