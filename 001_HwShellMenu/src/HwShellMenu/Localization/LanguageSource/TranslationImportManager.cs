/*
 * Converts a translation spreadsheet into one XML localization file per language.
 * GenerateLocalizationPackage looks for HwShellMenu_Translations.xls in the application base
 * directory. LoadDataFromExcel then reads the workbook's first sheet into Table. LoopLanguage is
 * called once for each language column and shares the column cursor col_index_lan and the lanName
 * and lanPath fields with the caller. Each language becomes a LocalizationList that
 * WriteLocalizationFile writes to Lan\<code>.xml. Every stage catches its own exceptions and ends
 * quietly, so the only visible result is which files exist afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using HwShellMenu.Common;

namespace HwShellMenu.Localization.LanguageSource
{
    /// <summary>
    /// Import the translation work.
    /// </summary>
    public class TranslationImportManager
    {
        /// <summary>
        /// The cursor is never reset. A second GenerateLocalizationPackage call on the same
        /// instance starts at the column count and writes nothing.
        /// </summary>
        int col_index_lan;
        int row_index_header;
        int col_index_type;
        int col_index_key;
        string lanName;
        string lanPath;

        public DataTable Table { get; set; }
        public string TranslationFilePath { get; set; }
        public string LanDirectory { get; set; }
        public TranslationImportManager()
        {
            // The sheet layout is zero-based. Language columns start at index 3, row 3 holds the
            // language headers, and columns 1 and 2 hold each row's item type and key.
            col_index_lan = 3;
            row_index_header = 3;
            col_index_type = 1;
            col_index_key = 2;
        }

        public void LoadDataFromExcel()
        {
            // HDR=False keeps the first sheet row as data, so Table row indexes equal sheet row
            // indexes. IMEX=1 makes columns with mixed content read as text.
            string connectStr = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"{0}\";Extended Properties='Excel 8.0;HDR=False;IMEX=1'", this.TranslationFilePath);
            OleDbConnection conn = new OleDbConnection(connectStr);
            try
            {
                conn.Open();
                string sheetName = "Sheet1";
                OleDbDataAdapter ada = new OleDbDataAdapter(string.Format("SELECT * FROM  [{0}$]", sheetName), conn);
                DataSet set = new DataSet();
                // If any step throws, Table keeps whatever value it had before.
                ada.Fill(set, sheetName);
                conn.Close();

                if (set != null && set.Tables.Count > 0)
                {
                    this.Table = set.Tables[0];
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
                conn.Dispose();
            }
        }

        public void GenerateLocalizationPackage()
        {
            try
            {
                // The workbook name is fixed. If the file is absent, nothing is generated.
                TranslationFilePath = string.Format("{0}\\{1}", AppDomain.CurrentDomain.BaseDirectory, "HwShellMenu_Translations.xls");

                if (!File.Exists(TranslationFilePath))
                {
                    return;
                }

                LanDirectory = string.Format("{0}\\{1}", AppDomain.CurrentDomain.BaseDirectory, "Lan");

                this.LoadDataFromExcel();
            }
            catch (Exception)
            {
                return;
            }

            if (Table == null)
            {
                return;
            }

            try
            {
                while (col_index_lan < this.Table.Columns.Count)
                {
                    this.LoopLanguage();
                    col_index_lan++;
                }
            }
            catch (Exception)
            {
            }
        }

        private void LoopLanguage()
        {
            try
            {
                // For example, the header "values-fr" becomes "fr". An empty cell is DBNull and
                // gives "", so that column is skipped.
                lanName = this.Table.Rows[row_index_header][col_index_lan].ToString().Replace("values-", "");

                if (string.IsNullOrEmpty(lanName))
                {
                    return;
                }

                lanPath = this.LanDirectory;

                //Create Language directory.
                if (!Directory.Exists(lanPath))
                {
                    Directory.CreateDirectory(lanPath);
                }

                LocalizationList localizations = new LocalizationList();
                List<LocalizationItem> localizationItems = new List<LocalizationItem>();

                localizations.LanguageCode = lanName;
                localizations.DefaultLanguageCode = lanName;

                // Data rows start just below the header row. A row is dropped when its type cell
                // does not parse as a LocalizationItemType name or number, so blank rows and note
                // rows are ignored.
                for (int i = row_index_header + 1; i < this.Table.Rows.Count; i++)
                {
                    LocalizationItemType itemType;
                    if (!Enum.TryParse(this.Table.Rows[i][col_index_type].ToString(), out itemType))
                    {
                        continue;
                    }
                    LocalizationItem item = new LocalizationItem()
                    {
                        LocalizationItemType = itemType,
                        Key = this.Table.Rows[i][col_index_key].ToString(),
                        Value = this.Table.Rows[i][col_index_lan].ToString(),
                    };
                    localizationItems.Add(item);
                }

                localizations.LocalizationItem = localizationItems.ToArray();

                // For example, the language "fr" is written to LanDirectory\fr.xml. Serialization
                // errors are swallowed in WriteLocalizationFile.
                WriteLocalizationFile(localizations, string.Format("{0}\\{1}.xml", lanPath, lanName));
            }
            catch (Exception)
            {
            }
        }

        public static void WriteLocalizationFile(LocalizationList localizations, string xmlPath)
        {
            try
            {
                SerializerHelper.SerializeXMLFile<LocalizationList>(localizations, xmlPath);
            }
            catch (Exception) { }
        }
    }
}
