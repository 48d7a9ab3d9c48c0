namespace nsDBView
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            this.panelTop = new System.Windows.Forms.Panel();
            this.flowLayoutPanelSeries = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.panelChart = new System.Windows.Forms.Panel();
            this.labelDB = new System.Windows.Forms.Label();
            this.comboBoxDB = new System.Windows.Forms.ComboBox();
            this.labelFrom = new System.Windows.Forms.Label();
            this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.labelTo = new System.Windows.Forms.Label();
            this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonZoomFit = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonSaveDisplay = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelFolder = new System.Windows.Forms.Label();
            this.textBoxFolder = new System.Windows.Forms.TextBox();
            this.labelTable = new System.Windows.Forms.Label();
            this.textBoxTable = new System.Windows.Forms.TextBox();
            this.labelDateColumn = new System.Windows.Forms.Label();
            this.textBoxDateColumn = new System.Windows.Forms.TextBox();
            this.checkBoxAutoLoadOnSelect = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoLoadLatest = new System.Windows.Forms.CheckBox();
            this.buttonSaveSettings = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.panelTop.SuspendLayout();
            this.flowLayoutPanelSeries.SuspendLayout();
            this.groupBoxSettings.SuspendLayout();
            this.panelChart.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.progressBar);
            this.panelTop.Controls.Add(this.buttonSaveDisplay);
            this.panelTop.Controls.Add(this.buttonPrint);
            this.panelTop.Controls.Add(this.buttonExport);
            this.panelTop.Controls.Add(this.buttonZoomFit);
            this.panelTop.Controls.Add(this.buttonLoad);
            this.panelTop.Controls.Add(this.dateTimePickerTo);
            this.panelTop.Controls.Add(this.labelTo);
            this.panelTop.Controls.Add(this.dateTimePickerFrom);
            this.panelTop.Controls.Add(this.labelFrom);
            this.panelTop.Controls.Add(this.comboBoxDB);
            this.panelTop.Controls.Add(this.labelDB);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1000, 70);
            this.panelTop.TabIndex = 0;
            // 
            // labelDB
            // 
            this.labelDB.AutoSize = true;
            this.labelDB.Location = new System.Drawing.Point(8, 12);
            this.labelDB.Name = "labelDB";
            this.labelDB.TabIndex = 1;
            this.labelDB.Text = "Database:";
            // 
            // comboBoxDB
            // 
            this.comboBoxDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDB.FormattingEnabled = true;
            this.comboBoxDB.Location = new System.Drawing.Point(70, 8);
            this.comboBoxDB.Name = "comboBoxDB";
            this.comboBoxDB.Size = new System.Drawing.Size(300, 21);
            this.comboBoxDB.TabIndex = 2;
            this.comboBoxDB.SelectedIndexChanged += new System.EventHandler(this.comboBoxDB_SelectedIndexChanged);
            // 
            // labelFrom
            // 
            this.labelFrom.AutoSize = true;
            this.labelFrom.Location = new System.Drawing.Point(380, 12);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.TabIndex = 3;
            this.labelFrom.Text = "From:";
            // 
            // dateTimePickerFrom
            // 
            this.dateTimePickerFrom.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerFrom.Location = new System.Drawing.Point(418, 8);
            this.dateTimePickerFrom.Name = "dateTimePickerFrom";
            this.dateTimePickerFrom.Size = new System.Drawing.Size(150, 20);
            this.dateTimePickerFrom.TabIndex = 4;
            // 
            // labelTo
            // 
            this.labelTo.AutoSize = true;
            this.labelTo.Location = new System.Drawing.Point(578, 12);
            this.labelTo.Name = "labelTo";
            this.labelTo.TabIndex = 5;
            this.labelTo.Text = "To:";
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerTo.Location = new System.Drawing.Point(604, 8);
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.Size = new System.Drawing.Size(150, 20);
            this.dateTimePickerTo.TabIndex = 6;
            // 
            // buttonLoad
            // 
            this.buttonLoad.Image = global::nsDBView.Properties.Resources.button_refresh;
            this.buttonLoad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonLoad.Location = new System.Drawing.Point(764, 6);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(80, 25);
            this.buttonLoad.TabIndex = 7;
            this.buttonLoad.Text = "Load";
            this.buttonLoad.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // buttonZoomFit
            // 
            this.buttonZoomFit.Image = global::nsDBView.Properties.Resources.button_zoom_fit_16px;
            this.buttonZoomFit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonZoomFit.Location = new System.Drawing.Point(8, 38);
            this.buttonZoomFit.Name = "buttonZoomFit";
            this.buttonZoomFit.Size = new System.Drawing.Size(90, 25);
            this.buttonZoomFit.TabIndex = 8;
            this.buttonZoomFit.Text = "Zoom fit";
            this.buttonZoomFit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonZoomFit.UseVisualStyleBackColor = true;
            this.buttonZoomFit.Click += new System.EventHandler(this.buttonZoomFit_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.Image = global::nsDBView.Properties.Resources.button_html_16px;
            this.buttonExport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonExport.Location = new System.Drawing.Point(104, 38);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(90, 25);
            this.buttonExport.TabIndex = 9;
            this.buttonExport.Text = "HTML";
            this.buttonExport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonPrint
            // 
            this.buttonPrint.Image = global::nsDBView.Properties.Resources.button_print_16px;
            this.buttonPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonPrint.Location = new System.Drawing.Point(200, 38);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(90, 25);
            this.buttonPrint.TabIndex = 10;
            this.buttonPrint.Text = "Print";
            this.buttonPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonSaveDisplay
            // 
            this.buttonSaveDisplay.Image = global::nsDBView.Properties.Resources.button_save;
            this.buttonSaveDisplay.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonSaveDisplay.Location = new System.Drawing.Point(296, 38);
            this.buttonSaveDisplay.Name = "buttonSaveDisplay";
            this.buttonSaveDisplay.Size = new System.Drawing.Size(110, 25);
            this.buttonSaveDisplay.TabIndex = 11;
            this.buttonSaveDisplay.Text = "Save display";
            this.buttonSaveDisplay.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonSaveDisplay.UseVisualStyleBackColor = true;
            this.buttonSaveDisplay.Click += new System.EventHandler(this.buttonSaveDisplay_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(418, 40);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(336, 21);
            this.progressBar.TabIndex = 12;
            // 
            // flowLayoutPanelSeries
            // 
            this.flowLayoutPanelSeries.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelSeries.Location = new System.Drawing.Point(0, 70);
            this.flowLayoutPanelSeries.Name = "flowLayoutPanelSeries";
            this.flowLayoutPanelSeries.Size = new System.Drawing.Size(1000, 26);
            this.flowLayoutPanelSeries.TabIndex = 1;
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Controls.Add(this.buttonReset);
            this.groupBoxSettings.Controls.Add(this.buttonSaveSettings);
            this.groupBoxSettings.Controls.Add(this.checkBoxAutoLoadLatest);
            this.groupBoxSettings.Controls.Add(this.checkBoxAutoLoadOnSelect);
            this.groupBoxSettings.Controls.Add(this.textBoxDateColumn);
            this.groupBoxSettings.Controls.Add(this.labelDateColumn);
            this.groupBoxSettings.Controls.Add(this.textBoxTable);
            this.groupBoxSettings.Controls.Add(this.labelTable);
            this.groupBoxSettings.Controls.Add(this.textBoxFolder);
            this.groupBoxSettings.Controls.Add(this.labelFolder);
            this.groupBoxSettings.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupBoxSettings.Location = new System.Drawing.Point(784, 96);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(216, 604);
            this.groupBoxSettings.TabIndex = 2;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Settings";
            // 
            // labelFolder
            // 
            this.labelFolder.AutoSize = true;
            this.labelFolder.Location = new System.Drawing.Point(8, 22);
            this.labelFolder.Name = "labelFolder";
            this.labelFolder.TabIndex = 13;
            this.labelFolder.Text = "Database folder:";
            // 
            // textBoxFolder
            // 
            this.textBoxFolder.Location = new System.Drawing.Point(8, 40);
            this.textBoxFolder.Name = "textBoxFolder";
            this.textBoxFolder.Size = new System.Drawing.Size(200, 20);
            this.textBoxFolder.TabIndex = 14;
            // 
            // labelTable
            // 
            this.labelTable.AutoSize = true;
            this.labelTable.Location = new System.Drawing.Point(8, 68);
            this.labelTable.Name = "labelTable";
            this.labelTable.TabIndex = 15;
            this.labelTable.Text = "Table:";
            // 
            // textBoxTable
            // 
            this.textBoxTable.Location = new System.Drawing.Point(8, 86);
            this.textBoxTable.Name = "textBoxTable";
            this.textBoxTable.Size = new System.Drawing.Size(200, 20);
            this.textBoxTable.TabIndex = 16;
            // 
            // labelDateColumn
            // 
            this.labelDateColumn.AutoSize = true;
            this.labelDateColumn.Location = new System.Drawing.Point(8, 114);
            this.labelDateColumn.Name = "labelDateColumn";
            this.labelDateColumn.TabIndex = 17;
            this.labelDateColumn.Text = "Date column:";
            // 
            // textBoxDateColumn
            // 
            this.textBoxDateColumn.Location = new System.Drawing.Point(8, 132);
            this.textBoxDateColumn.Name = "textBoxDateColumn";
            this.textBoxDateColumn.Size = new System.Drawing.Size(200, 20);
            this.textBoxDateColumn.TabIndex = 18;
            // 
            // checkBoxAutoLoadOnSelect
            // 
            this.checkBoxAutoLoadOnSelect.AutoSize = true;
            this.checkBoxAutoLoadOnSelect.Location = new System.Drawing.Point(8, 162);
            this.checkBoxAutoLoadOnSelect.Name = "checkBoxAutoLoadOnSelect";
            this.checkBoxAutoLoadOnSelect.Size = new System.Drawing.Size(150, 17);
            this.checkBoxAutoLoadOnSelect.TabIndex = 19;
            this.checkBoxAutoLoadOnSelect.Text = "Load when chosen";
            this.checkBoxAutoLoadOnSelect.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoLoadLatest
            // 
            this.checkBoxAutoLoadLatest.AutoSize = true;
            this.checkBoxAutoLoadLatest.Location = new System.Drawing.Point(8, 186);
            this.checkBoxAutoLoadLatest.Name = "checkBoxAutoLoadLatest";
            this.checkBoxAutoLoadLatest.Size = new System.Drawing.Size(150, 17);
            this.checkBoxAutoLoadLatest.TabIndex = 20;
            this.checkBoxAutoLoadLatest.Text = "Load the newest on start";
            this.checkBoxAutoLoadLatest.UseVisualStyleBackColor = true;
            // 
            // buttonSaveSettings
            // 
            this.buttonSaveSettings.Image = global::nsDBView.Properties.Resources.button_settings_16px;
            this.buttonSaveSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonSaveSettings.Location = new System.Drawing.Point(8, 214);
            this.buttonSaveSettings.Name = "buttonSaveSettings";
            this.buttonSaveSettings.Size = new System.Drawing.Size(95, 25);
            this.buttonSaveSettings.TabIndex = 21;
            this.buttonSaveSettings.Text = "Save";
            this.buttonSaveSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonSaveSettings.UseVisualStyleBackColor = true;
            this.buttonSaveSettings.Click += new System.EventHandler(this.buttonSaveSettings_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Image = global::nsDBView.Properties.Resources.button_default_16px;
            this.buttonReset.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonReset.Location = new System.Drawing.Point(113, 214);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(95, 25);
            this.buttonReset.TabIndex = 22;
            this.buttonReset.Text = "Defaults";
            this.buttonReset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // panelChart
            // 
            this.panelChart.Controls.Add(this.chart);
            this.panelChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelChart.Location = new System.Drawing.Point(0, 96);
            this.panelChart.Name = "panelChart";
            this.panelChart.Size = new System.Drawing.Size(784, 604);
            this.panelChart.TabIndex = 3;
            // 
            // chart
            // 
            this.chart.ChartAreas.Add(chartArea1);
            this.chart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chart.Location = new System.Drawing.Point(0, 0);
            this.chart.Name = "chart";
            this.chart.TabIndex = 0;
            this.chart.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chart_MouseClick);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.panelChart);
            this.Controls.Add(this.groupBoxSettings);
            this.Controls.Add(this.flowLayoutPanelSeries);
            this.Controls.Add(this.panelTop);
            this.Icon = global::nsDBView.Properties.Resources.chart;
            this.Name = "FormMain";
            this.Text = "DBView";
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.flowLayoutPanelSeries.ResumeLayout(false);
            this.groupBoxSettings.ResumeLayout(false);
            this.groupBoxSettings.PerformLayout();
            this.panelChart.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelSeries;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        private System.Windows.Forms.Panel panelChart;
        private System.Windows.Forms.Label labelDB;
        private System.Windows.Forms.ComboBox comboBoxDB;
        private System.Windows.Forms.Label labelFrom;
        private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
        private System.Windows.Forms.Label labelTo;
        private System.Windows.Forms.DateTimePicker dateTimePickerTo;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.Button buttonZoomFit;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button buttonPrint;
        private System.Windows.Forms.Button buttonSaveDisplay;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelFolder;
        private System.Windows.Forms.TextBox textBoxFolder;
        private System.Windows.Forms.Label labelTable;
        private System.Windows.Forms.TextBox textBoxTable;
        private System.Windows.Forms.Label labelDateColumn;
        private System.Windows.Forms.TextBox textBoxDateColumn;
        private System.Windows.Forms.CheckBox checkBoxAutoLoadOnSelect;
        private System.Windows.Forms.CheckBox checkBoxAutoLoadLatest;
        private System.Windows.Forms.Button buttonSaveSettings;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart;
    }
}
