/*
 * Runs a Windows Forms client that logs on to a server through APIClass, starts one of six
 * operations from an XML config file, and reports progress and results. The constructor builds the
 * controls, creates the single service object, subscribes to its message and completion events,
 * then reloads the last-used field values from the current user's registry. Start connects, loads
 * the config, dispatches on the combo index and keeps the returned operation key. Cancel and Get
 * Log reuse that key and require a prior connection. Dispose disconnects and writes the fields
 * back; the password is not among the saved values.
 */
namespace ServicesSample
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Xml;
	using System.ComponentModel;
	using System.Windows.Forms;
	using AltaVex;
	using Microsoft.Win32;

	/// <summary>
	/// Example program to call SAS Services API. See SAS OR SAS Activity-Based Management Help Contents for a description 
	/// of the Services API.
	/// To build a DLL for use within Microsoft Visual Studio, 
	/// using Microsoft Visual Studio's command prompt:
	///	csc /target:library /reference:"SASServices.DLL" ServicesSampleForm.cs
	///	Copy the DLL to a working directory, or register the DLL system-wide
	///	with Microsoft's regsvr32.exe utility.

	///	or:
	/// csc /target:exe /filealign:512 /resource:ServicesSampleForm.resources /reference:"SASServices.DLL" ServicesSampleForm.cs
	/// </summary>
	public class ServicesSampleForm : System.Windows.Forms.Form
	{
		static readonly string m_APP_NAME = "C# API Sample";
		/// <summary>
		/// Registry location under HKEY_CURRENT_USER that RetrieveUI reads and PersistUI writes;
		/// the five value names below live in it.
		/// </summary>
		static readonly string m_REG_PATH_KEY = @"SOFTWARE\SAS Institute Inc.\Activity-Based Management\Client\SASServicesCSharpSample";

		static readonly string m_KEY_SERVER = "Server";
		static readonly string m_KEY_USER_NAME = "UserName";
		static readonly string m_KEY_OP_TYPE = "OpType";
		static readonly string m_KEY_CONFIG_PATH = "ConfigPath";
		static readonly string m_KEY_LOG_PATH = "LogPath";

		//Operation status enumeration type.

		enum OperationStatus {OPSTATUS_FAILED = 0, OPSTATUS_SUCCEEDED=1, OPSTATUS_UNDETERMINED = 2};
		/// <summary>
		/// One service object for the form's lifetime; its events are subscribed once in the
		/// constructor.
		/// </summary>
		private APIClass m_Service;
		/// <summary>
		/// Set true once Connect succeeds and not reset afterwards; it gates cancel, log retrieval
		/// and the Disconnect in Dispose.
		/// </summary>
		private bool	 m_bConnected;
		/// <summary>
		/// Key returned by the most recent start call; null until an operation is started and
		/// replaced on each start.
		/// </summary>
		private String  m_strOpKey;

		/// <summary>
		/// UI control members
		/// </summary>
		private System.Windows.Forms.Button btnStartOperation;
		private System.Windows.Forms.Button btnCancelOperation;
		private System.Windows.Forms.GroupBox frameLogon;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.TextBox txtServerName;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.GroupBox frameConfig;
		private System.Windows.Forms.ComboBox cmbOpType;
		private System.Windows.Forms.TextBox txtConfig;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox frameProgress;
		private System.Windows.Forms.ListBox lstProgress;
		private System.Windows.Forms.Button cmdQuit;
		private System.Windows.Forms.GroupBox frameOpLog;
		private System.Windows.Forms.Button cmdGetLog;
		private System.Windows.Forms.TextBox txtLogPath;
		private System.ComponentModel.Container components = null;

		public ServicesSampleForm()
		{
			InitializeComponent();

			m_Service = new APIClass();
			m_Service.OnOperationMessage += new _IAPIEvents_OnOperationMessageEventHandler(OnOperationMessage);
			m_Service.OnOperationComplete += new _IAPIEvents_OnOperationCompleteEventHandler(OnOperationComplete);

			// Runs after InitializeComponent because it writes into controls that must already
			// exist.
			RetrieveUI();
		}

		void RetrieveUI()
		{
			// Load form information from the registry.

			RegistryKey loadKey = Registry.CurrentUser.OpenSubKey(m_REG_PATH_KEY);
			// On first run the key is absent, so the designer defaults stay and the combo has no
			// selection.
			if (loadKey != null)
			{
				this.txtServerName.Text = (String)loadKey.GetValue(m_KEY_SERVER);
				this.txtUserName.Text = (String)loadKey.GetValue(m_KEY_USER_NAME);
				// Stored as an integer by PersistUI, so a saved -1 (nothing selected) restores as
				// no selection.
				this.cmbOpType.SelectedIndex = (int)loadKey.GetValue(m_KEY_OP_TYPE);
				this.txtConfig.Text = (String)loadKey.GetValue(m_KEY_CONFIG_PATH);
				this.txtLogPath.Text = (String)loadKey.GetValue(m_KEY_LOG_PATH);
				loadKey.Close();
			}
		}

		void PersistUI()
		{
			// Save form information to the registry.

			RegistryKey saveKey = 
				Registry.CurrentUser.CreateSubKey(m_REG_PATH_KEY);
			// CreateSubKey opens the key if it exists or creates it, so saving works on first run
			// too.
			saveKey.SetValue(m_KEY_SERVER, this.txtServerName.Text);
			saveKey.SetValue(m_KEY_USER_NAME, this.txtUserName.Text);
			saveKey.SetValue(m_KEY_OP_TYPE, Convert.ToInt32(this.cmbOpType.SelectedIndex));
			saveKey.SetValue(m_KEY_CONFIG_PATH, this.txtConfig.Text);
			saveKey.SetValue(m_KEY_LOG_PATH, this.txtLogPath.Text);
			saveKey.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Disconnect is only attempted after a successful Connect.
				if (m_bConnected && m_Service != null)
				{
					m_Service.Disconnect();
				}
				// Saving here means field values are stored whenever the form is disposed,
				// including via Quit.
				PersistUI();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ServicesSampleForm));
			this.btnStartOperation = new System.Windows.Forms.Button();
			this.btnCancelOperation = new System.Windows.Forms.Button();
			this.frameLogon = new System.Windows.Forms.GroupBox();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.txtServerName = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.frameConfig = new System.Windows.Forms.GroupBox();
			this.cmbOpType = new System.Windows.Forms.ComboBox();
			this.txtConfig = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.frameProgress = new System.Windows.Forms.GroupBox();
			this.lstProgress = new System.Windows.Forms.ListBox();
			this.cmdQuit = new System.Windows.Forms.Button();
			this.frameOpLog = new System.Windows.Forms.GroupBox();
			this.txtLogPath = new System.Windows.Forms.TextBox();
			this.cmdGetLog = new System.Windows.Forms.Button();
			this.frameLogon.SuspendLayout();
			this.frameConfig.SuspendLayout();
			this.frameProgress.SuspendLayout();
			this.frameOpLog.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnStartOperation
			// 
			this.btnStartOperation.Location = new System.Drawing.Point(8, 289);
			this.btnStartOperation.Name = "btnStartOperation";
			this.btnStartOperation.Size = new System.Drawing.Size(112, 32);
			this.btnStartOperation.TabIndex = 12;
			this.btnStartOperation.Text = "&Start Operation";
			this.btnStartOperation.Click += new System.EventHandler(this.btnStartOperation_Click);
			// 
			// btnCancelOperation
			// 
			this.btnCancelOperation.Location = new System.Drawing.Point(128, 289);
			this.btnCancelOperation.Name = "btnCancelOperation";
			this.btnCancelOperation.Size = new System.Drawing.Size(112, 32);
			this.btnCancelOperation.TabIndex = 13;
			this.btnCancelOperation.Text = "&Cancel Operation";
			this.btnCancelOperation.Click += new System.EventHandler(this.btnCancelOperation_Click);
			// 
			// frameLogon
			// 
			this.frameLogon.Controls.Add(this.txtUserName);
			this.frameLogon.Controls.Add(this.txtServerName);
			this.frameLogon.Controls.Add(this.txtPassword);
			this.frameLogon.Controls.Add(this.label1);
			this.frameLogon.Controls.Add(this.label2);
			this.frameLogon.Controls.Add(this.label3);
			this.frameLogon.Location = new System.Drawing.Point(8, 8);
			this.frameLogon.Name = "frameLogon";
			this.frameLogon.Size = new System.Drawing.Size(368, 120);
			this.frameLogon.TabIndex = 0;
			this.frameLogon.TabStop = false;
			this.frameLogon.Text = "Login";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(112, 52);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(240, 20);
			this.txtUserName.TabIndex = 4;
			this.txtUserName.Text = "";
			// 
			// txtServerName
			// 
			this.txtServerName.Location = new System.Drawing.Point(112, 20);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.Size = new System.Drawing.Size(240, 20);
			this.txtServerName.TabIndex = 2;
			this.txtServerName.Text = "localhost";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(112, 84);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar='*';
			this.txtPassword.Size = new System.Drawing.Size(240, 20);
			this.txtPassword.TabIndex = 7;
			this.txtPassword.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Server name:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "User name:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Password:";
			// 
			// frameConfig
			// 
			this.frameConfig.Controls.Add(this.cmbOpType);
			this.frameConfig.Controls.Add(this.txtConfig);
			this.frameConfig.Controls.Add(this.label4);
			this.frameConfig.Controls.Add(this.label5);
			this.frameConfig.Location = new System.Drawing.Point(8, 136);
			this.frameConfig.Name = "frameConfig";
			this.frameConfig.Size = new System.Drawing.Size(368, 80);
			this.frameConfig.TabIndex = 9;
			this.frameConfig.TabStop = false;
			this.frameConfig.Text = "Configuration";
			// 
			// cmbOpType
			// 
			this.cmbOpType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOpType.Items.AddRange(new object[] {
														   "Export Model Data",
														   "Import Model Data",
														   "Calculate Model",
														   "Export Report Data",
														   "Validate Model",
														   "Copy Model Data"});
			this.cmbOpType.Location = new System.Drawing.Point(112, 19);
			this.cmbOpType.Name = "cmbOpType";
			this.cmbOpType.Size = new System.Drawing.Size(240, 21);
			this.cmbOpType.TabIndex = 9;
			// 
			// txtConfig
			// 
			this.txtConfig.Location = new System.Drawing.Point(112, 49);
			this.txtConfig.Name = "txtConfig";
			this.txtConfig.Size = new System.Drawing.Size(240, 20);
			this.txtConfig.TabIndex = 11;
			this.txtConfig.Text = "sampleconfig.xml";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 16);
			this.label4.TabIndex = 8;
			this.label4.Text = "Operation type:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 53);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 16);
			this.label5.TabIndex = 10;
			this.label5.Text = "Config. file path:";
			// 
			// frameProgress
			// 
			this.frameProgress.Controls.Add(this.lstProgress);
			this.frameProgress.Location = new System.Drawing.Point(384, 8);
			this.frameProgress.Name = "frameProgress";
			this.frameProgress.Size = new System.Drawing.Size(336, 272);
			this.frameProgress.TabIndex = 14;
			this.frameProgress.TabStop = false;
			this.frameProgress.Text = "Progress";
			// 
			// lstProgress
			// 
			this.lstProgress.HorizontalScrollbar = true;
			this.lstProgress.Location = new System.Drawing.Point(8, 16);
			this.lstProgress.Name = "lstProgress";
			this.lstProgress.Size = new System.Drawing.Size(320, 251);
			this.lstProgress.TabIndex = 15;
			// 
			// cmdQuit
			// 
			this.cmdQuit.Location = new System.Drawing.Point(608, 289);
			this.cmdQuit.Name = "cmdQuit";
			this.cmdQuit.Size = new System.Drawing.Size(112, 32);
			this.cmdQuit.TabIndex = 15;
			this.cmdQuit.Text = "&Quit";
			this.cmdQuit.Click += new System.EventHandler(this.cmdQuit_Click);
			// 
			// frameOpLog
			// 
			this.frameOpLog.Controls.Add(this.txtLogPath);
			this.frameOpLog.Controls.Add(this.cmdGetLog);
			this.frameOpLog.Location = new System.Drawing.Point(8, 221);
			this.frameOpLog.Name = "frameOpLog";
			this.frameOpLog.Size = new System.Drawing.Size(368, 59);
			this.frameOpLog.TabIndex = 17;
			this.frameOpLog.TabStop = false;
			this.frameOpLog.Text = "Operation Log";
			// 
			// txtLogPath
			// 
			this.txtLogPath.Location = new System.Drawing.Point(112, 26);
			this.txtLogPath.Name = "txtLogPath";
			this.txtLogPath.Size = new System.Drawing.Size(240, 20);
			this.txtLogPath.TabIndex = 18;
			this.txtLogPath.Text = "c:\\temp\\OpLog.xml";
			// 
			// cmdGetLog
			// 
			this.cmdGetLog.Location = new System.Drawing.Point(8, 24);
			this.cmdGetLog.Name = "cmdGetLog";
			this.cmdGetLog.Size = new System.Drawing.Size(80, 24);
			this.cmdGetLog.TabIndex = 17;
			this.cmdGetLog.Text = "Get Log";
			this.cmdGetLog.Click += new System.EventHandler(this.cmdGetLog_Click);
			// 
			// ServicesSampleForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(728, 327);
			this.Controls.Add(this.frameOpLog);
			this.Controls.Add(this.cmdQuit);
			this.Controls.Add(this.frameProgress);
			this.Controls.Add(this.frameConfig);
			this.Controls.Add(this.frameLogon);
			this.Controls.Add(this.btnStartOperation);
			this.Controls.Add(this.btnCancelOperation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServicesSampleForm";
			this.Text = "SAS ServicesAPI C# Sample";
			this.frameLogon.ResumeLayout(false);
			this.frameConfig.ResumeLayout(false);
			this.frameProgress.ResumeLayout(false);
			this.frameOpLog.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new ServicesSampleForm());
		}

		private void btnStartOperation_Click(object sender, System.EventArgs e)
		{
			// Only the user name is required; an empty password is passed through to Connect.
			if (this.txtUserName.Text == "") {
				MessageBox.Show("Please enter a user name", m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			try {
				lstProgress.Items.Clear();
				m_Service.Connect(this.txtServerName.Text, this.txtUserName.Text, this.txtPassword.Text);
				// Set before the config loads, so a bad config path still leaves the connection
				// marked for Disconnect on close.
				m_bConnected = true;

				XmlDocument xmlConfigDoc = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				xmlConfigDoc.XmlResolver = null;
				xmlConfigDoc.Load(this.txtConfig.Text);
			
				// Cases follow the combo item order; index -1 matches none, so no operation starts
				// and the previous key is kept.
				switch (this.cmbOpType.SelectedIndex) {
					// The whole config document is sent as a string; the returned key identifies
					// this run for cancel and log calls.
					case 0: m_strOpKey = m_Service.ExportModelData(xmlConfigDoc.InnerXml);break;
					case 1: m_strOpKey = m_Service.ImportModelData(xmlConfigDoc.InnerXml);break;
					case 2: m_strOpKey = m_Service.Calculate(xmlConfigDoc.InnerXml);break;
					case 3: m_strOpKey = m_Service.ExportReportData(xmlConfigDoc.InnerXml);break;
					case 4: m_strOpKey = m_Service.ValidateModel(xmlConfigDoc.InnerXml);break;
					case 5: m_strOpKey = m_Service.CopyModelData(xmlConfigDoc.InnerXml);break;
				}
			}
			catch (Exception ex) {
				MessageBox.Show("Caught exception while starting operation:  "+ex.Message, m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnCancelOperation_Click(object sender, System.EventArgs e)
		{
			if (!m_bConnected) {
				MessageBox.Show("Please initiate operation first.", m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			try {
				// Uses the last stored key, which is null if a connection succeeded but no
				// operation was started.
				m_Service.CancelOperation(m_strOpKey);
			}
			catch (Exception ex) {
				MessageBox.Show("Caught exception while cancelling operation:  "+ex.Message, m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			MessageBox.Show("Operation cancelled successfully.", m_APP_NAME, MessageBoxButtons.OK, 
				MessageBoxIcon.Information);
		}

		private void OnOperationComplete(String operationKey, int status)
		{
			String strMsg = operationKey + "\r\n";
			// The raw status maps 0, 1, 2 to failed, succeeded, undetermined; any other value
			// matches no case and the message shows only the key.
			OperationStatus opStatus = (OperationStatus)status;

			switch (opStatus) {
				case OperationStatus.OPSTATUS_SUCCEEDED:
					strMsg = strMsg+"SUCCEEDED";break;
				case OperationStatus.OPSTATUS_FAILED:
					strMsg = strMsg+"FAILED";break;
				case OperationStatus.OPSTATUS_UNDETERMINED:
					strMsg = strMsg+"UNDETERMINED";break;
			}
			MessageBox.Show(strMsg, m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}           
      

		private void OnOperationMessage(String operationKey, String message)
		{
			// Empty messages are dropped; selecting the newest item scrolls the list to it.
			if (message.Length > 0) {
				lstProgress.Items.Add(message);
				lstProgress.SetSelected(lstProgress.Items.Count-1, true);
			}
		}

		private void cmdQuit_Click(object sender, System.EventArgs e)
		{
			// Closing the main form ends Application.Run and disposes the form, which disconnects
			// and saves settings.
			this.Close();
		}

		private void cmdGetLog_Click(object sender, System.EventArgs e)
		{
			if (!m_bConnected) {
				MessageBox.Show("Please initiate operation first.", m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			try {
				String opLog = m_Service.GetOperationLog(m_strOpKey);
			
				XmlDocument xmlLogDoc = new XmlDocument();
				xmlLogDoc.XmlResolver = null;
			    // The log arrives as XML text; Save writes it to the chosen path, replacing an
			    // existing file, and a bad path is reported by the catch below.
			    xmlLogDoc.LoadXml(opLog);
				xmlLogDoc.Save(this.txtLogPath.Text);

				MessageBox.Show("Operation Log written to "+this.txtLogPath.Text+".", m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex) {
				MessageBox.Show("Caught exception while getting operation log:  "+ex.Message, m_APP_NAME, 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}
	}
}
