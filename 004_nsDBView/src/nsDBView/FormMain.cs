/*
 * The main window: lists the process databases of the settings folder, shows the chosen one's date range,
 * loads the setup's series between the two dates onto the chart (with the busy dialog), and joins the
 * chart's zoom, cursor and series buttons, the HTML export, printing and the settings to the buttons.
 */
namespace nsDBView
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using nsAccessODBC;
    using nsChart;
    using nsDBView.nsProgressBar;
    using nsExportHTML;
    using nsSettings;

    public partial class FormMain : Form
    {
        /// <summary>
        /// The setup behind the chart and the series check boxes; it is read again at each load,
        /// with empty series names filled from the database columns.
        /// </summary>
        private cChart.strDisplaySetup xDisplaySetup;
        /// <summary>
        /// The last table read, date column included, for the HTML export; null until a load has
        /// run.
        /// </summary>
        private DataSet dsLoaded;

        public FormMain()
        {
            InitializeComponent();
            // Chart settings, zoom and the arrow cursor are set up once here, while the database
            // list waits for Shown.
            xDisplaySetup = cSettings.xGetDisplaySetup(0);
            cChart.vInitializeSettings(chart);
            cChart.vEnableZoom(chart);
            cChart.vAddArrowCursor(chart);
            vShowSettings();
        }

        private string sDBFile()
        {
            // The chosen name plus .mdb in the settings folder, e.g. folder C:\Data and item Line1
            // give C:\Data\Line1.mdb.
            return Path.Combine(cSettings.xSettings.sDBFolderName, comboBoxDB.Text + ".mdb");
        }

        //list the databases; select the newest (loading it) or the one named in the settings
        private void vListDatabases(bool bLatest)
        {
            string sFolder = cSettings.xSettings.sDBFolderName;
            // A missing folder gives an empty list rather than an exception.
            string[] sFiles = Directory.Exists(sFolder) ? Directory.GetFiles(sFolder, "*.mdb") : new string[0];
            // Sorted by full path, so the last item is the one taken as the newest.
            Array.Sort(sFiles);
            comboBoxDB.Items.Clear();
            comboBoxDB.Items.AddRange(sFiles.Select(Path.GetFileNameWithoutExtension).ToArray());
            // With no files, Count - 1 is -1 and nothing gets selected.
            if (bLatest)
                comboBoxDB.SelectedIndex = comboBoxDB.Items.Count - 1;
            else
                comboBoxDB.SelectedItem = cSettings.xSettings.sDBName;
            // Selecting raises SelectedIndexChanged, which loads by itself when load-on-select is
            // on, so this load covers only the other case and the database is not read twice.
            if (bLatest && comboBoxDB.SelectedIndex >= 0 && !cSettings.xSettings.bAutoLoadOnSelect)
                vLoad();
        }

        private void vShowSettings()
        {
            textBoxFolder.Text = cSettings.xSettings.sDBFolderName;
            textBoxTable.Text = cSettings.xSettings.sDBTableName;
            textBoxDateColumn.Text = cSettings.xSettings.sDBDateTimeColumnName;
            checkBoxAutoLoadOnSelect.Checked = cSettings.xSettings.bAutoLoadOnSelect;
            checkBoxAutoLoadLatest.Checked = cSettings.xSettings.bAutoLoadLatestOnStart;
        }

        //read the setup's series between the two dates (the date column is not charted)
        private async void vLoad()
        {
            // Names and dates are read here on the UI thread, before the background read.
            string sFile = sDBFile(), sTable = cSettings.xSettings.sDBTableName, sDateColumn = cSettings.xSettings.sDBDateTimeColumnName;
            DateTime dtFrom = dateTimePickerFrom.Value, dtTo = dateTimePickerTo.Value;

            //empty series names are taken from the database's columns
            xDisplaySetup = cSettings.xGetDisplaySetup(0);
            // Names are filled by position from the columns other than the date column, up to the
            // shorter array, e.g. names {"", "Flow"} with columns {T1, T2} give {T1, Flow}.
            string[] sColumns = cAccessODBC.dbGetColumns(sFile, sTable, sDateColumn).Where(s => s != sDateColumn).ToArray();
            for (int i = 0; i < xDisplaySetup.sSeriesName.Length && i < sColumns.Length; i++)
                if (xDisplaySetup.sSeriesName[i].Length == 0)
                    xDisplaySetup.sSeriesName[i] = sColumns[i];

            FormProgressBar formProgressBar = new FormProgressBar();
            // The read runs on a worker thread; the await comes back to the UI thread, where the
            // chart is drawn.
            dsLoaded = await Task.Run(() => cAccessODBC.dbReadTable(sFile, sTable, sDateColumn, dtFrom, dtTo, xDisplaySetup.sSeriesName, xDisplaySetup.bDisplaySeries));
            if (dsLoaded.Tables.Count > 0 && dsLoaded.Tables[0].Rows.Count > 0)
            {
                // The copy loses the date column for charting, while dsLoaded keeps it for the
                // export.
                DataTable dtChart = dsLoaded.Tables[0].Copy();
                dtChart.Columns.Remove(sDateColumn);
                cChart.vDisplayDataOnChart(chart, dtChart, xDisplaySetup, progressBar);
                cChart.vCenterAdnotation(chart);
                // Check boxes are rebuilt only when rows came back.
                vAddSeriesCheckBoxes();
            }
            // Closed at the end whether or not any rows were found.
            formProgressBar.Close();
        }

        //a check box for each loaded series
        private void vAddSeriesCheckBoxes()
        {
            flowLayoutPanelSeries.Controls.Clear();
            for (int i = 0; i < xDisplaySetup.sSeriesName.Length; i++)
            {
                // Series with no name or hidden in the setup get no check box.
                if (xDisplaySetup.sSeriesName[i].Length == 0 || !xDisplaySetup.bDisplaySeries[i])
                    continue;
                // Tag keeps the series index that the handler passes on.
                CheckBox checkBox = new CheckBox { Text = xDisplaySetup.sSeriesName[i], ForeColor = xDisplaySetup.cSeriesColor[i], Checked = true, AutoSize = true, Tag = i };
                // The handler reads xDisplaySetup when it fires, so it uses the setup of the
                // latest load.
                checkBox.CheckedChanged += (sender, e) => cChart.vShowHideSeries(((CheckBox)sender).Checked, chart, (int)((CheckBox)sender).Tag, xDisplaySetup);
                flowLayoutPanelSeries.Controls.Add(checkBox);
            }
        }

        private void FormMain_Shown(object sender, EventArgs e)
        {
            // The start-up option chooses between the newest database, loaded at once, and the one
            // named in the settings.
            vListDatabases(cSettings.xSettings.bAutoLoadLatestOnStart);
        }

        private void comboBoxDB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty selection, as after the list is cleared, does nothing.
            if (comboBoxDB.SelectedIndex < 0)
                return;
            // Kept in memory, so a later settings save stores it.
            cSettings.xSettings.sDBName = comboBoxDB.Text;
            // The pickers take the database's first and last dates, so a load by default reads the
            // whole range.
            dateTimePickerFrom.Value = cAccessODBC.dtGetMinDateTimeInDB(sDBFile(), cSettings.xSettings.sDBTableName, cSettings.xSettings.sDBDateTimeColumnName);
            dateTimePickerTo.Value = cAccessODBC.dtGetMaxDateTimeInDB(sDBFile(), cSettings.xSettings.sDBTableName, cSettings.xSettings.sDBDateTimeColumnName);
            if (cSettings.xSettings.bAutoLoadOnSelect)
                vLoad();
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            vLoad();
        }

        //left button zooms in, the other zooms out; both move the cursor
        private void chart_MouseClick(object sender, MouseEventArgs e)
        {
            // Right and middle clicks both zoom out.
            if (e.Button == MouseButtons.Left)
                cChart.vZoomIn(2, 2, chart, e);
            else
                cChart.vZoomOut(2, 2, chart, e);
            cChart.vSetArrowCursor(chart);
        }

        private void buttonZoomFit_Click(object sender, EventArgs e)
        {
            // The Y axis goes back to automatic scaling or to the setup's fixed limits, as
            // bAutoSize chooses.
            if (xDisplaySetup.bAutoSize)
                cChart.vClearZoomYAuto(chart);
            else
                cChart.vClearZoomYLimits(chart, xDisplaySetup.dYmin, xDisplaySetup.dYmax);
            cChart.vCenterAdnotation(chart);
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // Files go to an Export folder beside the exe.
            cExportHTML.vExportToHTML(dsLoaded, Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Export\\", progressBar);
        }

        private void buttonPrint_Click(object sender, EventArgs e)
        {
            cChart.vPrintChart(chart, comboBoxDB.Text);
        }

        private void buttonSaveDisplay_Click(object sender, EventArgs e)
        {
            // Saves the setup of the last load, filled series names included.
            cSettings.vSaveUIConfig(xDisplaySetup);
        }

        private void buttonSaveSettings_Click(object sender, EventArgs e)
        {
            // The boxes are copied into the settings and saved, then the list is rebuilt from the
            // new folder, reselecting the stored database name.
            cSettings.xSettings.sDBFolderName = textBoxFolder.Text;
            cSettings.xSettings.sDBTableName = textBoxTable.Text;
            cSettings.xSettings.sDBDateTimeColumnName = textBoxDateColumn.Text;
            cSettings.xSettings.bAutoLoadOnSelect = checkBoxAutoLoadOnSelect.Checked;
            cSettings.xSettings.bAutoLoadLatestOnStart = checkBoxAutoLoadLatest.Checked;
            cSettings.vSaveSettings();
            vListDatabases(false);
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            // The defaults are shown in the boxes and the list is rebuilt from the default folder.
            cSettings.vResetToDefault();
            vShowSettings();
            vListDatabases(false);
        }
    }
}
