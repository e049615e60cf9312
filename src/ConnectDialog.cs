/*
 * Collects a server, extra connection options, a catalog and a cube, and builds an ADOMD.NET
 * connection string from them. The constructor fills server and options from the saved settings,
 * and OK writes them back before closing. Each time the catalog or cube list drops down, a new
 * connection is opened with the current text and the list is read from a schema rowset. A failure
 * while listing shows a message box and leaves that list empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;
using MDXStudio.Properties;

namespace MDXStudio
{
    /// <summary>
    /// Asks for the server, the connection options, the catalog and the cube. Server and options
    /// default to the saved settings and are saved on OK; the lists are read from the server when
    /// they drop down.
    /// </summary>
    internal class ConnectDialog : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private ComboBox comboBoxCatalog;
        private ComboBox comboBoxCube;
        private Label labelCatalog;
        private Label labelCube;
        private Label labelOptions;
        private Label labelServer;
        private TextBox textBoxOptions;
        private TextBox textBoxServer;

        public ConnectDialog()
        {
            InitializeComponent();
            textBoxServer.Text = Settings.Default.Connection_Server;
            textBoxOptions.Text = Settings.Default.Connection_Options;
        }

        internal string ServerName
        {
            get { return textBoxServer.Text; }
        }

        internal string Catalog
        {
            get { return comboBoxCatalog.Text; }
        }

        internal string Cube
        {
            get { return comboBoxCube.Text; }
        }

        internal string GetConnectionString()
        {
            // Options are appended as typed after a semicolon, so server "localhost" with options
            // "Timeout=30" gives "Data Source=localhost;Timeout=30", and empty options leave a
            // trailing ";".
            string connectionString = string.Format("Data Source={0};{1}", textBoxServer.Text, textBoxOptions.Text);
            // Catalog is the combo box text, so a typed name counts as much as a picked one.
            if (Catalog.Length > 0)
                connectionString += ";Catalog=" + Catalog;
            return connectionString;
        }

        /// <summary>
        /// Names in one column of a schema rowset, restricted to the catalog when one is given.
        /// </summary>
        internal static List<string> GetNames(AdomdConnection connection, string rowset, string catalog, string column)
        {
            // With a null or empty catalog no restriction is added and the rowset is read
            // unrestricted.
            AdomdRestrictionCollection restrictions = new AdomdRestrictionCollection();
            if (!string.IsNullOrEmpty(catalog))
                restrictions.Add("CATALOG_NAME", catalog);
            List<string> names = new List<string>();
            // Only the first table of the schema dataset is read; each row's value in the given
            // column is kept as a string, in row order, duplicates included.
            foreach (DataRow row in connection.GetSchemaDataSet(rowset, restrictions).Tables[0].Rows)
                names.Add(row[column].ToString());
            return names;
        }

        void FillList(ComboBox comboBox, string rowset, string column)
        {
            // Clearing before connecting means a failed lookup leaves an empty list, not the
            // previous one.
            comboBox.Items.Clear();
            try
            {
                // The connection string includes the current Catalog text, so the cube list is
                // read within the chosen catalog.
                using (AdomdConnection connection = new AdomdConnection(GetConnectionString()))
                {
                    connection.Open();
                    foreach (string name in GetNames(connection, rowset, Catalog, column))
                        comboBox.Items.Add(name);
                }
            }
            catch (Exception ex)
            {
                // Any exception, from opening the connection or reading the rowset, is shown with
                // this dialog as owner and the drop-down opens empty.
                MessageBox.Show(this, ex.Message, "Connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void comboBoxCatalog_DropDown(object sender, EventArgs e)
        {
            // Emptying the text first keeps the old catalog out of both the connection string and
            // the CATALOG_NAME restriction, so the full catalog list comes back.
            comboBoxCatalog.Text = "";
            FillList(comboBoxCatalog, "DBSCHEMA_CATALOGS", "CATALOG_NAME");
        }

        void comboBoxCube_DropDown(object sender, EventArgs e)
        {
            // Here Catalog also becomes the CATALOG_NAME restriction in GetNames.
            FillList(comboBoxCube, "MDSCHEMA_CUBES", "CUBE_NAME");
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            // Only server and options are stored; catalog and cube are read by callers through the
            // properties.
            Settings.Default.Connection_Server = textBoxServer.Text;
            Settings.Default.Connection_Options = textBoxOptions.Text;
            Settings.Default.Save();
            // Setting DialogResult closes the modal dialog; it comes after Save so the settings
            // are written first.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Enter is mapped to OK and Escape to Cancel; Cancel closes only through its DialogResult.
        /// </summary>
        void InitializeComponent()
        {
            labelServer = new Label();
            textBoxServer = new TextBox();
            labelOptions = new Label();
            textBoxOptions = new TextBox();
            labelCatalog = new Label();
            comboBoxCatalog = new ComboBox();
            labelCube = new Label();
            comboBoxCube = new ComboBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            labelServer.Location = new Point(12, 15);
            labelServer.Size = new Size(70, 20);
            labelServer.Text = "Server";
            textBoxServer.Location = new Point(90, 12);
            textBoxServer.Name = "textBoxServer";
            textBoxServer.Size = new Size(280, 20);
            labelOptions.Location = new Point(12, 45);
            labelOptions.Size = new Size(70, 20);
            labelOptions.Text = "Options";
            textBoxOptions.Location = new Point(90, 42);
            textBoxOptions.Name = "textBoxOptions";
            textBoxOptions.Size = new Size(280, 20);
            labelCatalog.Location = new Point(12, 75);
            labelCatalog.Size = new Size(70, 20);
            labelCatalog.Text = "Catalog";
            comboBoxCatalog.Location = new Point(90, 72);
            comboBoxCatalog.Name = "comboBoxCatalog";
            comboBoxCatalog.Size = new Size(280, 21);
            comboBoxCatalog.DropDown += comboBoxCatalog_DropDown;
            labelCube.Location = new Point(12, 105);
            labelCube.Size = new Size(70, 20);
            labelCube.Text = "Cube";
            comboBoxCube.Location = new Point(90, 102);
            comboBoxCube.Name = "comboBoxCube";
            comboBoxCube.Size = new Size(280, 21);
            comboBoxCube.DropDown += comboBoxCube_DropDown;
            buttonOK.Location = new Point(214, 140);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.Text = "OK";
            buttonOK.Click += buttonOK_Click;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(295, 140);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Text = "Cancel";
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(384, 176);
            Controls.AddRange(new Control[] { labelServer, textBoxServer, labelOptions, textBoxOptions, labelCatalog, comboBoxCatalog, labelCube, comboBoxCube, buttonOK, buttonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "ConnectDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Connect";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
