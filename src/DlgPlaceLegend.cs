/*
 * Shows a dialog that edits the settings of a legend taken from a place-legend action and lists
 * the symbols that legend collects. One instance is kept in a static field. The static helpers act
 * on that instance and do nothing while it is null. Most edits are not written to the legend here:
 * they leave as "val.val" commands through the frame manager or through UtilsDlg.SendValueEvent.
 * UpdateDialog copies the legend back into the controls and can rebuild the grid. OK writes the
 * settings and sends a point, Cancel sends finish and break, and closing the form clears the
 * static instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CADDYMODELLib;
using CADDYUILib;
using CADDYPARTSLib;
using CADDYDIMENSIONLib;

namespace CADdyAddIn
{
    internal class  DlgPlaceLegend : Form
    {
        /// <summary>
        /// Set only by the action-taking constructor when the action supplies a legend. It is
        /// cleared in FormClosed, so the static helpers reach only a live, registered form.
        /// </summary>
        private static DlgPlaceLegend   _theDialog  = null;
        
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button                     buttonCancel;
        private System.Windows.Forms.Button                     buttonOK;
        private System.Windows.Forms.TabControl                 tabControl;
        private System.Windows.Forms.TabPage                    tabPageSymbols;
        private System.Windows.Forms.TabPage                    tabPageSettings;
        private System.Windows.Forms.ComboBox                   comboTxtStyle;
        private System.Windows.Forms.Label                      labelTxtStyle;
        private System.Windows.Forms.Label                      labelGroupName;
        private System.Windows.Forms.TextBox                    textGroup;
        private System.Windows.Forms.DataGridView               gridSymbols;
        private System.Windows.Forms.Label                      labelCaption;
        private System.Windows.Forms.TextBox                    textCaption;
        private System.Windows.Forms.CheckBox                   checkAllInDrawing;
        private System.Windows.Forms.TextBox                    textFactor;
        private System.Windows.Forms.Label                      labelFactor;
        private System.Windows.Forms.DataGridViewTextBoxColumn  ColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn  ColumnCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn  ColumnLibrary;
        private System.Windows.Forms.GroupBox                   groupLayout;
        private System.Windows.Forms.CheckBox                   checkShowFullName;
        private System.Windows.Forms.Label                      labelMargin;
        private System.Windows.Forms.Label                      labelCellHeight;
        private System.Windows.Forms.TextBox                    textMargin;
        private System.Windows.Forms.TextBox                    textCellHeight;
        private System.Windows.Forms.Label                      labelHeaderHeight;
        private System.Windows.Forms.Label                      labelWidth;
        private System.Windows.Forms.TextBox                    textHeaderHeight;
        private System.Windows.Forms.TextBox                    textWidthSymbol;
        private System.Windows.Forms.TextBox                    textWidthCount;
        private System.Windows.Forms.TextBox                    textWidthName;
        private System.Windows.Forms.CheckBox                   checkSymbol;
        private System.Windows.Forms.CheckBox                   checkCount;
        private System.Windows.Forms.CheckBox                   checkName;
        private System.Windows.Forms.CheckBox                   checkSummaryMode;

        /// <summary>
        /// Assigned only by the action-taking constructor; DataToFields and UpdateGrid read every
        /// value they show from it.
        /// </summary>
        private Legend                  _legend;

        /// <summary>
        /// Builds the controls only: it sets no legend and does not register the instance in
        /// _theDialog.
        /// </summary>
        public DlgPlaceLegend()
        {
            InitializeComponent();
        }

        internal Legend Legend
        {
            get { return _legend; }
        }

        /// <summary>
        /// Takes the legend from the action and registers this form as the singleton, so
        /// UpdateDialog and the tab helpers reach it. Without a legend the form is closed, which
        /// disposes it, and it is not registered.
        /// </summary>
        private DlgPlaceLegend(ActPlaceLegend action)
        {
            InitializeComponent();

            if (action != null)
                _legend  = action.Legend;
            if (_legend  == null)
                Close();
            else
                _theDialog      = this;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Apart from layout, this wires the handlers: every text box gets KeyPress and Leave,
        /// every checkbox CheckedChanged, and the combo SelectionChangeCommitted. OK and Cancel
        /// also carry DialogResult values, so a modal ShowDialog returns OK or Cancel when they
        /// close the form. The full-name checkbox is wired to checkWithPath_CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel   = new System.Windows.Forms.Button();
            this.buttonOK       = new System.Windows.Forms.Button();
            this.tabControl     = new System.Windows.Forms.TabControl();
            this.tabPageSymbols = new System.Windows.Forms.TabPage();
            this.gridSymbols    = new System.Windows.Forms.DataGridView();
            this.ColumnName     = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCount    = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnLibrary  = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelCaption   = new System.Windows.Forms.Label();
            this.textCaption    = new System.Windows.Forms.TextBox();
            this.tabPageSettings    = new System.Windows.Forms.TabPage();
            this.groupLayout        = new System.Windows.Forms.GroupBox();
            this.checkShowFullName  = new System.Windows.Forms.CheckBox();
            this.labelMargin        = new System.Windows.Forms.Label();
            this.labelCellHeight    = new System.Windows.Forms.Label();
            this.textMargin         = new System.Windows.Forms.TextBox();
            this.textCellHeight     = new System.Windows.Forms.TextBox();
            this.labelHeaderHeight  = new System.Windows.Forms.Label();
            this.labelWidth         = new System.Windows.Forms.Label();
            this.textHeaderHeight   = new System.Windows.Forms.TextBox();
            this.textWidthSymbol    = new System.Windows.Forms.TextBox();
            this.textWidthCount     = new System.Windows.Forms.TextBox();
            this.textWidthName      = new System.Windows.Forms.TextBox();
            this.checkSymbol        = new System.Windows.Forms.CheckBox();
            this.checkCount         = new System.Windows.Forms.CheckBox();
            this.checkName          = new System.Windows.Forms.CheckBox();

            this.checkAllInDrawing    = new System.Windows.Forms.CheckBox();
            this.textFactor           = new System.Windows.Forms.TextBox();
            this.labelFactor          = new System.Windows.Forms.Label();
            this.comboTxtStyle        = new System.Windows.Forms.ComboBox();
            this.labelTxtStyle        = new System.Windows.Forms.Label();
            this.labelGroupName       = new System.Windows.Forms.Label();
            this.textGroup            = new System.Windows.Forms.TextBox();
            this.checkSummaryMode     = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.tabPageSymbols.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSymbols)).BeginInit();
            this.tabPageSettings.SuspendLayout();
            this.groupLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(102, 393);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 23);
            this.buttonCancel.TabIndex = 99;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(7, 393);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(89, 23);
            this.buttonOK.TabIndex = 100;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageSymbols);
            this.tabControl.Controls.Add(this.tabPageSettings);
            this.tabControl.Location = new System.Drawing.Point(5, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(429, 375);
            this.tabControl.TabIndex = 108;
            // 
            // tabPageSymbols
            // 
            this.tabPageSymbols.Controls.Add(this.gridSymbols);
            this.tabPageSymbols.Controls.Add(this.labelCaption);
            this.tabPageSymbols.Controls.Add(this.textCaption);
            this.tabPageSymbols.Location = new System.Drawing.Point(4, 22);
            this.tabPageSymbols.Name = "tabPageSymbols";
            this.tabPageSymbols.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSymbols.Size = new System.Drawing.Size(421, 437);
            this.tabPageSymbols.TabIndex = 0;
            this.tabPageSymbols.Text = "Symbole";
            this.tabPageSymbols.UseVisualStyleBackColor = true;
            // 
            // gridSymbols
            // 
            this.gridSymbols.AllowUserToAddRows = false;
            this.gridSymbols.AllowUserToDeleteRows = false;
            this.gridSymbols.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridSymbols.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridSymbols.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridSymbols.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnCount,
            this.ColumnLibrary});
            this.gridSymbols.Location = new System.Drawing.Point(-40, 41);
            this.gridSymbols.Name = "gridSymbols";
            this.gridSymbols.ReadOnly = true;
            this.gridSymbols.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridSymbols.Size = new System.Drawing.Size(461, 410);
            this.gridSymbols.TabIndex = 0;
            // 
            // ColumnName
            // 
            this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnName.HeaderText = "Name";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            // 
            // ColumnCount
            // 
            this.ColumnCount.HeaderText = "Anzahl";
            this.ColumnCount.Name = "ColumnCount";
            this.ColumnCount.ReadOnly = true;
            // 
            // ColumnLibrary
            // 
            this.ColumnLibrary.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnLibrary.HeaderText = "Bibliothek";
            this.ColumnLibrary.Name = "ColumnLibrary";
            this.ColumnLibrary.ReadOnly = true;
            // 
            // labelCaption
            // 
            this.labelCaption.AutoSize = true;
            this.labelCaption.Location = new System.Drawing.Point(6, 12);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(58, 13);
            this.labelCaption.TabIndex = 112;
            this.labelCaption.Text = "Überschrift";
            // 
            // textCaption
            // 
            this.textCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textCaption.Location = new System.Drawing.Point(70, 9);
            this.textCaption.Name = "textCaption";
            this.textCaption.Size = new System.Drawing.Size(345, 20);
            this.textCaption.TabIndex = 111;
            this.textCaption.Leave += new System.EventHandler(this.textCaption_Leave);
            this.textCaption.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textCaption_KeyPress);
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.checkSummaryMode);
            this.tabPageSettings.Controls.Add(this.groupLayout);
            this.tabPageSettings.Controls.Add(this.checkAllInDrawing);
            this.tabPageSettings.Controls.Add(this.textFactor);
            this.tabPageSettings.Controls.Add(this.labelFactor);
            this.tabPageSettings.Controls.Add(this.comboTxtStyle);
            this.tabPageSettings.Controls.Add(this.labelTxtStyle);
            this.tabPageSettings.Controls.Add(this.labelGroupName);
            this.tabPageSettings.Controls.Add(this.textGroup);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 22);
            this.tabPageSettings.Name = "tabPageSettings";
            this.tabPageSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSettings.Size = new System.Drawing.Size(421, 349);
            this.tabPageSettings.TabIndex = 1;
            this.tabPageSettings.Text = "Einstellungen";
            this.tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // groupLayout
            // 
            this.groupLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupLayout.Controls.Add(this.checkShowFullName);
            this.groupLayout.Controls.Add(this.labelMargin);
            this.groupLayout.Controls.Add(this.labelCellHeight);
            this.groupLayout.Controls.Add(this.textMargin);
            this.groupLayout.Controls.Add(this.textCellHeight);
            this.groupLayout.Controls.Add(this.labelHeaderHeight);
            this.groupLayout.Controls.Add(this.labelWidth);
            this.groupLayout.Controls.Add(this.textHeaderHeight);
            this.groupLayout.Controls.Add(this.textWidthSymbol);
            this.groupLayout.Controls.Add(this.textWidthCount);
            this.groupLayout.Controls.Add(this.textWidthName);
            this.groupLayout.Controls.Add(this.checkSymbol);
            this.groupLayout.Controls.Add(this.checkCount);
            this.groupLayout.Controls.Add(this.checkName);
            this.groupLayout.Location = new System.Drawing.Point(6, 137);
            this.groupLayout.Name = "groupLayout";
            this.groupLayout.Size = new System.Drawing.Size(409, 206);
            this.groupLayout.TabIndex = 117;
            this.groupLayout.TabStop = false;
            this.groupLayout.Text = "Tabellenlayout";
            // 
            // checkShowFullName
            // 
            this.checkShowFullName.AutoSize = true;
            this.checkShowFullName.Location = new System.Drawing.Point(255, 42);
            this.checkShowFullName.Name = "checkShowFullName";
            this.checkShowFullName.Size = new System.Drawing.Size(139, 17);
            this.checkShowFullName.TabIndex = 13;
            this.checkShowFullName.Text = "Komplettname anzeigen";
            this.checkShowFullName.UseVisualStyleBackColor = true;
            this.checkShowFullName.CheckedChanged += new System.EventHandler(this.checkWithPath_CheckedChanged);
            // 
            // labelMargin
            // 
            this.labelMargin.AutoSize = true;
            this.labelMargin.Location = new System.Drawing.Point(7, 175);
            this.labelMargin.Name = "labelMargin";
            this.labelMargin.Size = new System.Drawing.Size(61, 13);
            this.labelMargin.TabIndex = 12;
            this.labelMargin.Text = "Einrückung";
            // 
            // labelCellHeight
            // 
            this.labelCellHeight.AutoSize = true;
            this.labelCellHeight.Location = new System.Drawing.Point(7, 149);
            this.labelCellHeight.Name = "labelCellHeight";
            this.labelCellHeight.Size = new System.Drawing.Size(60, 13);
            this.labelCellHeight.TabIndex = 11;
            this.labelCellHeight.Text = "Zeilenhöhe";
            // 
            // textMargin
            // 
            this.textMargin.Location = new System.Drawing.Point(112, 172);
            this.textMargin.Name = "textMargin";
            this.textMargin.Size = new System.Drawing.Size(131, 20);
            this.textMargin.TabIndex = 10;
            this.textMargin.Leave += new System.EventHandler(this.textMargin_Leave);
            this.textMargin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textMargin_KeyPress);
            // 
            // textCellHeight
            // 
            this.textCellHeight.Location = new System.Drawing.Point(112, 146);
            this.textCellHeight.Name = "textCellHeight";
            this.textCellHeight.Size = new System.Drawing.Size(131, 20);
            this.textCellHeight.TabIndex = 9;
            this.textCellHeight.Leave += new System.EventHandler(this.textCellHeight_Leave);
            this.textCellHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textCellHeight_KeyPress);
            // 
            // labelHeaderHeight
            // 
            this.labelHeaderHeight.AutoSize = true;
            this.labelHeaderHeight.Location = new System.Drawing.Point(7, 123);
            this.labelHeaderHeight.Name = "labelHeaderHeight";
            this.labelHeaderHeight.Size = new System.Drawing.Size(79, 13);
            this.labelHeaderHeight.TabIndex = 8;
            this.labelHeaderHeight.Text = "Höhe Kopfzeile";
            // 
            // labelWidth
            // 
            this.labelWidth.AutoSize = true;
            this.labelWidth.Location = new System.Drawing.Point(127, 16);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.Size = new System.Drawing.Size(75, 13);
            this.labelWidth.TabIndex = 7;
            this.labelWidth.Text = "Spaltenbreiten";
            // 
            // textHeaderHeight
            // 
            this.textHeaderHeight.Location = new System.Drawing.Point(112, 120);
            this.textHeaderHeight.Name = "textHeaderHeight";
            this.textHeaderHeight.Size = new System.Drawing.Size(131, 20);
            this.textHeaderHeight.TabIndex = 6;
            this.textHeaderHeight.Leave += new System.EventHandler(this.textHeaderHeight_Leave);
            this.textHeaderHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textHeaderHeight_KeyPress);
            // 
            // textWidthSymbol
            // 
            this.textWidthSymbol.Location = new System.Drawing.Point(112, 85);
            this.textWidthSymbol.Name = "textWidthSymbol";
            this.textWidthSymbol.Size = new System.Drawing.Size(131, 20);
            this.textWidthSymbol.TabIndex = 5;
            this.textWidthSymbol.Leave += new System.EventHandler(this.textWidthSymbol_Leave);
            this.textWidthSymbol.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textWidthSymbol_KeyPress);
            // 
            // textWidthCount
            // 
            this.textWidthCount.Location = new System.Drawing.Point(112, 62);
            this.textWidthCount.Name = "textWidthCount";
            this.textWidthCount.Size = new System.Drawing.Size(131, 20);
            this.textWidthCount.TabIndex = 4;
            this.textWidthCount.Leave += new System.EventHandler(this.textWidthCount_Leave);
            this.textWidthCount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textWidthCount_KeyPress);
            // 
            // textWidthName
            // 
            this.textWidthName.Location = new System.Drawing.Point(112, 39);
            this.textWidthName.Name = "textWidthName";
            this.textWidthName.Size = new System.Drawing.Size(131, 20);
            this.textWidthName.TabIndex = 3;
            this.textWidthName.Leave += new System.EventHandler(this.textWidthName_Leave);
            this.textWidthName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textWidthName_KeyPress);
            // 
            // checkSymbol
            // 
            this.checkSymbol.AutoSize = true;
            this.checkSymbol.Location = new System.Drawing.Point(10, 88);
            this.checkSymbol.Name = "checkSymbol";
            this.checkSymbol.Size = new System.Drawing.Size(60, 17);
            this.checkSymbol.TabIndex = 2;
            this.checkSymbol.Text = "Symbol";
            this.checkSymbol.UseVisualStyleBackColor = true;
            this.checkSymbol.CheckedChanged += new System.EventHandler(this.checkSymbol_CheckedChanged);
            // 
            // checkCount
            // 
            this.checkCount.AutoSize = true;
            this.checkCount.Location = new System.Drawing.Point(10, 65);
            this.checkCount.Name = "checkCount";
            this.checkCount.Size = new System.Drawing.Size(58, 17);
            this.checkCount.TabIndex = 1;
            this.checkCount.Text = "Anzahl";
            this.checkCount.UseVisualStyleBackColor = true;
            this.checkCount.CheckedChanged += new System.EventHandler(this.checkCount_CheckedChanged);
            // 
            // checkName
            // 
            this.checkName.AutoSize = true;
            this.checkName.Location = new System.Drawing.Point(10, 42);
            this.checkName.Name = "checkName";
            this.checkName.Size = new System.Drawing.Size(54, 17);
            this.checkName.TabIndex = 0;
            this.checkName.Text = "Name";
            this.checkName.UseVisualStyleBackColor = true;
            this.checkName.CheckedChanged += new System.EventHandler(this.checkName_CheckedChanged);
            // 
            // checkAllInDrawing
            // 
            this.checkAllInDrawing.AutoSize = true;
            this.checkAllInDrawing.Location = new System.Drawing.Point(16, 91);
            this.checkAllInDrawing.Name = "checkAllInDrawing";
            this.checkAllInDrawing.Size = new System.Drawing.Size(196, 17);
            this.checkAllInDrawing.TabIndex = 115;
            this.checkAllInDrawing.Text = "über gesamte Zeichnung auswerten";
            this.checkAllInDrawing.UseVisualStyleBackColor = true;
            this.checkAllInDrawing.CheckedChanged += new System.EventHandler(this.checkAllInDrawing_CheckedChanged);
            // 
            // textFactor
            // 
            this.textFactor.Location = new System.Drawing.Point(177, 64);
            this.textFactor.Name = "textFactor";
            this.textFactor.Size = new System.Drawing.Size(72, 20);
            this.textFactor.TabIndex = 114;
            this.textFactor.Leave += new System.EventHandler(this.textFactor_Leave);
            this.textFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textFactor_KeyPress);
            // 
            // labelFactor
            // 
            this.labelFactor.AutoSize = true;
            this.labelFactor.Location = new System.Drawing.Point(15, 67);
            this.labelFactor.Name = "labelFactor";
            this.labelFactor.Size = new System.Drawing.Size(136, 13);
            this.labelFactor.TabIndex = 113;
            this.labelFactor.Text = "Größenfaktor Text in Zeilen";
            // 
            // comboTxtStyle
            // 
            this.comboTxtStyle.FormattingEnabled = true;
            this.comboTxtStyle.Location = new System.Drawing.Point(118, 37);
            this.comboTxtStyle.Name = "comboTxtStyle";
            this.comboTxtStyle.Size = new System.Drawing.Size(131, 21);
            this.comboTxtStyle.TabIndex = 112;
            this.comboTxtStyle.SelectionChangeCommitted += new System.EventHandler(this.comboTxtStyle_SelectionChangeCommitted);
            // 
            // labelTxtStyle
            // 
            this.labelTxtStyle.AutoSize = true;
            this.labelTxtStyle.Location = new System.Drawing.Point(13, 40);
            this.labelTxtStyle.Name = "labelTxtStyle";
            this.labelTxtStyle.Size = new System.Drawing.Size(94, 13);
            this.labelTxtStyle.TabIndex = 111;
            this.labelTxtStyle.Text = "Textstil Überschrift";
            // 
            // labelGroupName
            // 
            this.labelGroupName.AutoSize = true;
            this.labelGroupName.Location = new System.Drawing.Point(15, 13);
            this.labelGroupName.Name = "labelGroupName";
            this.labelGroupName.Size = new System.Drawing.Size(74, 13);
            this.labelGroupName.TabIndex = 109;
            this.labelGroupName.Text = "Gruppenname";
            // 
            // textGroup
            // 
            this.textGroup.Location = new System.Drawing.Point(118, 10);
            this.textGroup.Name = "textGroup";
            this.textGroup.Size = new System.Drawing.Size(131, 20);
            this.textGroup.TabIndex = 107;
            this.textGroup.Leave += new System.EventHandler(this.textGroup_Leave);
            this.textGroup.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textGroup_KeyPress);
            // 
            // checkSummaryMode
            // 
            this.checkSummaryMode.AutoSize = true;
            this.checkSummaryMode.Location = new System.Drawing.Point(16, 114);
            this.checkSummaryMode.Name = "checkSummaryMode";
            this.checkSummaryMode.Size = new System.Drawing.Size(215, 17);
            this.checkSummaryMode.TabIndex = 118;
            this.checkSummaryMode.Text = "gleichnamige Symbole zusammenfassen";
            this.checkSummaryMode.UseVisualStyleBackColor = true;
            this.checkSummaryMode.CheckedChanged += new System.EventHandler(this.checkSummaryMode_CheckedChanged);
            // 
            // DlgPlaceLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(440, 428);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Name = "DlgPlaceLegend";
            this.Text = "Legende erstellen";
            this.Load += new System.EventHandler(this.DlgPlaceLegend_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DlgPlaceLegend_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgPlaceLegend_FormClosing);
            this.tabControl.ResumeLayout(false);
            this.tabPageSymbols.ResumeLayout(false);
            this.tabPageSymbols.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSymbols)).EndInit();
            this.tabPageSettings.ResumeLayout(false);
            this.tabPageSettings.PerformLayout();
            this.groupLayout.ResumeLayout(false);
            this.groupLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #region static methods ..............................................
        //==================================================================
        // static methods
        //==================================================================

 
        // returns the singleton 
        public static DlgPlaceLegend TheDialog
        {
            get { return _theDialog; }
        }

        /// <summary>
        /// Closes any existing instance first, so the new form is the one registered as the
        /// singleton. If the constructor found no legend it has already closed and disposed the
        /// form, and Cancel is returned without showing anything. Otherwise the call blocks until
        /// the form closes and returns its DialogResult.
        /// </summary>
        internal static DialogResult ShowDialogModal(ActPlaceLegend action)
        {
            CloseDialog();
            DlgPlaceLegend      form    = new DlgPlaceLegend(action);
            if (form.IsDisposed)
                return          DialogResult.Cancel;
            CADdyMainWindow     parent  = new CADdyMainWindow(); 
            return              form.ShowDialog(parent);
        }

        /// <summary>
        /// Reuses an existing instance, so the action is used only when none exists. A hidden
        /// instance is shown again rather than replaced. An action without a legend shows nothing.
        /// </summary>
        internal static void    ShowDialog(ActPlaceLegend action)
        {
            // The result is not stored because the constructor registers itself in _theDialog when
            // it finds a legend.
            if (_theDialog      == null)
                new DlgPlaceLegend(action);
            if (_theDialog != null  &&  !IsOpen())
                _theDialog.Show(new CADdyMainWindow());
        }

        /// <summary>
        /// The hint "updateGrid" rebuilds the symbol list before the fields are refreshed; any
        /// other hint refreshes only the fields. The hint must not be null while an instance
        /// exists, because Equals is called on it.
        /// </summary>
        internal static void    UpdateDialog(string hint)
        {
            if (_theDialog      != null)
            {
                if (hint.Equals("updateGrid"))
                    _theDialog.UpdateGrid();
                _theDialog.DataToFields();
            }
        }

        /// <summary>
        /// An instance that exists but is hidden counts as not open, which lets ShowDialog show it
        /// again.
        /// </summary>
        internal static bool    IsOpen() 
        {
            return              _theDialog != null  &&  _theDialog.Visible;
        }

        public static void  CloseDialog()
        {
            if (_theDialog != null)  
                _theDialog.Close();
        }

        public static void  EnforceFocus()
        {
            if (_theDialog != null)  
                _theDialog.Focus();
        }

        /// <summary>
        /// TabControl.SelectTab with a string selects by the page's Name, such as
        /// "tabPageSettings", not by its displayed text.
        /// </summary>
        public static void  SelectTab(string tabPage)
        {
            if (_theDialog != null)  
                _theDialog.tabControl.SelectTab(tabPage);
        }

        /// <summary>
        /// Wraps around in both directions. With two tabs, forward from index 1 gives (1+1)%2 = 0,
        /// and backward from index 0 gives (0+2-1)%2 = 1. Adding TabCount before subtracting keeps
        /// the left operand non-negative, because C# % on a negative number gives a negative
        /// result.
        /// </summary>
        public static void  StepTab(bool forward)
        {
            if (_theDialog != null)  
            {
                int     indexTab    = _theDialog.tabControl.SelectedIndex;
                if (forward)
                    indexTab        = (indexTab + 1) % _theDialog.tabControl.TabCount;
                else    
                    indexTab        = (indexTab + _theDialog.tabControl.TabCount - 1) % _theDialog.tabControl.TabCount;
                _theDialog.tabControl.SelectTab(indexTab);
            }
        }
        #endregion

        #region event handlers and associated methods .......................
        //==================================================================
        // event handlers and associated methods 
        //==================================================================

        private void DlgPlaceLegend_FormClosed(object sender, FormClosedEventArgs e)
        {
            // After this, ShowDialog builds a fresh instance and the static helpers become no-ops
            // until one is registered.
            _theDialog      = null;
         }

        /// <summary>
        /// Restores the saved window placement and translates the texts before any values are
        /// shown. The combo is filled before DataToFields so the style name it sets can match an
        /// item in the list. The grid is filled last.
        /// </summary>
        private void    DlgPlaceLegend_Load(object sender, EventArgs e)
        {
            UtilsDlg.LoadAuxWindow("CADdyAddin.Event2D.DlgPlaceLegend", this);
            UtilsDlg.Invalidate();
            MessagePoolBase.TranslateForm(this);
            FillComboBoxTextStyles();

            DataToFields();
            // Forward, tab stops only, nested controls, with wrap: this focuses the first tab-stop
            // control on the selected page.
            tabControl.SelectedTab.SelectNextControl(null, true, true, true, true);
            
            UpdateGrid();
        }

        private void    DlgPlaceLegend_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Uses the same key as LoadAuxWindow in Load, so the next Load restores this
            // placement; WndProc also saves on minimize and maximize.
            UtilsDlg.SaveAuxWindow("CADdyAddin.Event2D.DlgPlaceLegend", this);
        }

        protected override void WndProc(ref Message m)
        {
            // this is called on minimizing/maximizing the dialog

            UtilsDlg.SaveAuxWindowOnMiniMaximize(ref m, "CADdyAddin.Event2D.DlgPlaceLegend", this);
            // to execute the default processing, do always:
            base.WndProc(ref m);
        }

        /// <summary>
        /// Sets the combo to the current text style; DataToFields then overwrites it with the
        /// legend's own style.
        /// </summary>
        private void    FillComboBoxTextStyles()
        {
            // comboTxtStyle_SelectionChangeCommitted casts SelectedValue to string, so the items
            // of this data source are taken to be strings.
            comboTxtStyle.DataSource    = UtilsText.GetTextStyleNames(true);
            comboTxtStyle.Text          = UtilsText.GetCurrentTextStyleName(true);
        }

        /// <summary>
        /// Clears the grid first, then adds one row per collected symbol in the column order Name,
        /// Count, Library. An empty collection leaves an empty grid.
        /// </summary>
        private void    UpdateGrid()
        {
            gridSymbols.Rows.Clear();
            LinkedList<Legend.SymbolInfo> infos     = _legend.CollectSymbols();

            foreach (Legend.SymbolInfo info in infos)
            {
                string[]    values      = new string[] {
                                            info.PrettyFullName,
                                            UtilsDlg.FormatInteger(info.Count),
                                            info.Library 
                                            };
                gridSymbols.Rows.Add(values);
            }
        }

        /// <summary>
        /// Setting Checked to a different value raises CheckedChanged, so a refresh from here also
        /// sends the matching "val.val" commands for each checkbox that changes.
        /// </summary>
        private void    DataToFields()
        {
            textCaption.Text            = _legend.Caption;
            textGroup.Text              = _legend.GroupName;
            comboTxtStyle.Text          = UtilsText.FriendlyTextStyleName(_legend.TextStyle);
            textFactor.Text             = UtilsDlg.FormatDouble(_legend.Factor);
            checkAllInDrawing.Checked   = _legend.AllInDrawing;
            checkShowFullName.Checked   = _legend.ShowFullName;
            // Only NAME_ONLY ticks the box; any other mode shows it unticked.
            checkSummaryMode.Checked    = _legend.SummaryMode == CADdyAddIn.Legend.LegendSummaryMode.NAME_ONLY;
            textHeaderHeight.Text       = UtilsDlg.FormatLength(_legend.HeaderHeight);
            textCellHeight.Text         = UtilsDlg.FormatLength(_legend.CellHeight);
            textMargin.Text             = UtilsDlg.FormatLength(_legend.Margin);

            // Index 0 is the name column, 1 the count column and 2 the symbol column; CellWidth
            // below uses the same order.
            checkName.Checked           = _legend.UseColumn[0];
            checkCount.Checked          = _legend.UseColumn[1];
            checkSymbol.Checked         = _legend.UseColumn[2];

            textWidthName.Text          = UtilsDlg.FormatLength(_legend.CellWidth[0]);
            textWidthCount.Text         = UtilsDlg.FormatLength(_legend.CellWidth[1]);
            textWidthSymbol.Text        = UtilsDlg.FormatLength(_legend.CellWidth[2]);
        }


        /// <summary>
        /// If HandleTabOrder reports the key as handled, the method returns and no value event is
        /// sent for it. Otherwise the key is passed on under the value name "caption". Leave sends
        /// the same value name with null key data. The handlers below follow this pattern and
        /// differ only in value name and input type.
        /// </summary>
        private void textCaption_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "caption", UtilsDlg.InputType.SIMPLE); 
        }
        
        private void textCaption_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "caption", UtilsDlg.InputType.SIMPLE); 
        }

        private void textGroup_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "groupName", UtilsDlg.InputType.SIMPLE); 
        }
        
        private void textGroup_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "groupName", UtilsDlg.InputType.SIMPLE); 
        }

        /// <summary>
        /// The factor is sent as DOUBLE, while the widths, heights and margin below are sent as
        /// LENGTH; caption and group name use SIMPLE.
        /// </summary>
        private void textFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "factor", UtilsDlg.InputType.DOUBLE); 
        }
        
        private void textFactor_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "factor", UtilsDlg.InputType.DOUBLE); 
        }

        private void    textWidthName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "widthName", UtilsDlg.InputType.LENGTH); 
        }
        
        private void    textWidthName_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "widthName", UtilsDlg.InputType.LENGTH); 
        }

        private void    textWidthCount_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "widthCount", UtilsDlg.InputType.LENGTH); 
        }
        
        private void    textWidthCount_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "widthCount", UtilsDlg.InputType.LENGTH); 
        }

        private void    textWidthSymbol_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "widthSymbol", UtilsDlg.InputType.LENGTH); 
        }
        
        private void    textWidthSymbol_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "widthSymbol", UtilsDlg.InputType.LENGTH); 
        }

        private void    textHeaderHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "headerHeight", UtilsDlg.InputType.LENGTH); 
        }
        
        private void    textHeaderHeight_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "headerHeight", UtilsDlg.InputType.LENGTH); 
        }

        private void    textCellHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "cellHeight", UtilsDlg.InputType.LENGTH); 
        }
        
        private void    textCellHeight_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "cellHeight", UtilsDlg.InputType.LENGTH); 
        }

        private void    textMargin_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (UtilsDlg.HandleTabOrder(this, sender, e, true))
                return;
            UtilsDlg.SendValueEvent(sender, e, "margin", UtilsDlg.InputType.LENGTH); 
        }
        
        private void    textMargin_Leave(object sender, EventArgs e)
        {
            UtilsDlg.SendValueEvent(sender, null, "margin", UtilsDlg.InputType.LENGTH); 
        }

        private void    comboTxtStyle_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Relies on the combo's data source holding strings.
            string text     = (string)comboTxtStyle.SelectedValue;
            // The style name is appended unquoted after "textStyle".
            CADdy.FrameManager.SendCommand("val.val textStyle "  + text);
        }
            
        private void    checkAllInDrawing_CheckedChanged(object sender, EventArgs e)
        {
            // Booleans are sent as lowercase "true" or "false"; the column and full-name
            // checkboxes below use the same form.
            string text     = checkAllInDrawing.Checked ? "true" : "false";
            CADdy.FrameManager.SendCommand("val.val allInDrawing "  + text);
        }

        private void    checkName_CheckedChanged(object sender, EventArgs e)
        {
            string text     = checkName.Checked ? "true" : "false";
            CADdy.FrameManager.SendCommand("val.val useColumnName "  + text);
        }

        private void    checkCount_CheckedChanged(object sender, EventArgs e)
        {
            string text     = checkCount.Checked ? "true" : "false";
            CADdy.FrameManager.SendCommand("val.val useColumnCount "  + text);
        }

        private void    checkSymbol_CheckedChanged(object sender, EventArgs e)
        {
            string text     = checkSymbol.Checked ? "true" : "false";
            CADdy.FrameManager.SendCommand("val.val useColumnSymbol "  + text);
        }

        /// <summary>
        /// Handles checkShowFullName and sends the showFullName value.
        /// </summary>
        private void    checkWithPath_CheckedChanged(object sender, EventArgs e)
        {
            string text     = checkShowFullName.Checked ? "true" : "false";
            CADdy.FrameManager.SendCommand("val.val showFullName "  + text);
        }

        /// <summary>
        /// Writes the legend settings and then ParaEvent before sending the point command, and
        /// closes the form last.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            _legend.WriteSettings();
            ParaEvent.Write();
            CADdy.FrameManager.SendCommand("val.point 0 0 ");
            Close();
        }

        /// <summary>
        /// Sends finish before break, then closes the form; in a modal call the button's
        /// DialogResult makes ShowDialog return Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CADdy.FrameManager.SendCommand("val.val finish");
            CADdy.FrameManager.SendCommand("val.break");
            Close();
        }

        /// <summary>
        /// Sends the mode as a command and also stores it directly in the current ParaEvent, so
        /// both stay in step. A ticked box means NAME_ONLY and an unticked box means FULL_PATH.
        /// </summary>
        private void    checkSummaryMode_CheckedChanged(object sender, EventArgs e)
        {
            if (checkSummaryMode.Checked)
            {
                CADdy.FrameManager.SendCommand("val.val summaryMode NAME_ONLY");
                ParaEvent       paraEvent   = ParaEvent.Current();
                paraEvent._summaryMode      = CADdyAddIn.Legend.LegendSummaryMode.NAME_ONLY;
            }
            else
            {
                CADdy.FrameManager.SendCommand("val.val summaryMode FULL_PATH");
                ParaEvent       paraEvent   = ParaEvent.Current();
                paraEvent._summaryMode      = CADdyAddIn.Legend.LegendSummaryMode.FULL_PATH;
            }
        }
        #endregion
    }
}
