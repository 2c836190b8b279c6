/*
 * A Windows Forms client drives a remote automation web service through a generated proxy: the
 * user logs on, starts one of six server operations from an XML configuration file, and can then
 * cancel that operation or save its log to disk. Logon stores a service key and sets a connected
 * flag. Starting an operation stores the operation key the server returns. Cancel and get-log need
 * both keys, so the click order must be logon, then start, then cancel or log. Field values and
 * the chosen operation are loaded from the current user's registry at construction and written
 * back when the form is disposed.
 */
namespace MiteVex
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;	
	using System.Xml;
	using Microsoft.Win32;

	public class MiteVexForm : System.Windows.Forms.Form
	{
		private static readonly String m_APP_NAME = "C# API Sample";
		/// <summary>
		/// Subkey under HKEY_CURRENT_USER that RetrieveUI reads and PersistUI writes, holding the
		/// five value names declared below.
		/// </summary>
		private static readonly String m_REG_PATH_KEY = @"SOFTWARE\GARRETRA Institute Inc.\Activity-Based Management\Client\AutomationServiceCSharpSample" ;
		private static readonly String m_KEY_SERVER = "Server" ;
		private static readonly String m_KEY_USER_NAME = "UserName" ;
		private static readonly String m_KEY_OP_TYPE = "OpType" ;
		private static readonly String m_KEY_CONFIG_PATH = "ConfigPath" ;
		private static readonly String m_KEY_LOG_PATH = "LogPath" ;
		private static readonly String m_SERVICE_NAME = "garretra.Services/AutomationService.asmx" ;

		private enum OperationStatus
		{
            OPSTATUS_FAILED					= 0,   // Operation failed on server
            OPSTATUS_SUCCEEDED				= 1,   // Operation succeeded on server
            OPSTATUS_UNDETERMINED			= 2    // The status of the operation on server could not be determined
		} ;

		/// <summary>
		/// Created once; logon sets its Url and Credentials, and every later call reuses them.
		/// </summary>
		private MiteVex.AutomationServiceProxy.AutomationService m_Service;
		/// <summary>
		/// Becomes true only after ConnectService returns without throwing; CheckIsLoggedIn gates
		/// every operation button on it.
		/// </summary>
		private System.Boolean m_bConnected;
		/// <summary>
		/// Stays null until a start succeeds, and each new start overwrites it, so cancel and
		/// get-log always act on the most recent operation.
		/// </summary>
		private System.String m_strOpKey;
		/// <summary>
		/// Returned by ConnectService and passed as the first argument of every later service call.
		/// </summary>
		private System.String m_strServiceKey;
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
		private System.Windows.Forms.TextBox	txtConfig;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button cmdQuit;
		private System.Windows.Forms.GroupBox frameOpLog;
		private System.Windows.Forms.Button cmdGetLog;
		private System.Windows.Forms.TextBox txtLogPath;
		private System.Windows.Forms.Button cmdLogon;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public MiteVexForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			m_Service = new MiteVex.AutomationServiceProxy.AutomationService();
			
			// Must follow InitializeComponent, because it writes into the controls and sets a
			// combo index that needs the six items already added.
			RetrieveUI();
		}

		/// <summary>
		/// If the subkey does not exist, the designer defaults stay in place. OpType is read as the
		/// int that PersistUI stores, and it is used directly as the combo index.
		/// </summary>
		private void RetrieveUI()
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(m_REG_PATH_KEY);

			if (regKey != null)
			{
				this.txtServerName.Text = (string)regKey.GetValue(m_KEY_SERVER);
				this.txtUserName.Text = (string)regKey.GetValue(m_KEY_USER_NAME);
				this.cmbOpType.SelectedIndex = (int)regKey.GetValue(m_KEY_OP_TYPE);
				this.txtConfig.Text = (string)regKey.GetValue(m_KEY_CONFIG_PATH);
				this.txtLogPath.Text = (string)regKey.GetValue(m_KEY_LOG_PATH);
				regKey.Close();
			}
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it on first run. The password box is never saved,
		/// so it must be typed again each session.
		/// </summary>
		private void PersistUI()
		{
			RegistryKey regKey = Registry.CurrentUser.CreateSubKey(m_REG_PATH_KEY);

			regKey.SetValue(m_KEY_SERVER, this.txtServerName.Text);
			regKey.SetValue(m_KEY_USER_NAME, this.txtUserName.Text);
			// SelectedIndex is -1 when nothing is chosen; that value is stored and later restored
			// as an empty selection.
			regKey.SetValue(m_KEY_OP_TYPE, Convert.ToInt32(this.cmbOpType.SelectedIndex));
			regKey.SetValue(m_KEY_CONFIG_PATH, this.txtConfig.Text);
			regKey.SetValue(m_KEY_LOG_PATH, this.txtLogPath.Text);
			regKey.Close();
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

				// Runs only on the disposing path and before base.Dispose, while the controls
				// still hold the user's values.
				PersistUI();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Form Designer support. 
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MiteVexForm));
			this.btnStartOperation = new System.Windows.Forms.Button();
			this.btnCancelOperation = new System.Windows.Forms.Button();
			this.frameLogon = new System.Windows.Forms.GroupBox();
			this.cmdLogon = new System.Windows.Forms.Button();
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
			this.cmdQuit = new System.Windows.Forms.Button();
			this.frameOpLog = new System.Windows.Forms.GroupBox();
			this.txtLogPath = new System.Windows.Forms.TextBox();
			this.cmdGetLog = new System.Windows.Forms.Button();
			this.frameLogon.SuspendLayout();
			this.frameConfig.SuspendLayout();
			this.frameOpLog.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnStartOperation
			// 
			this.btnStartOperation.Location = new System.Drawing.Point(8, 248);
			this.btnStartOperation.Name = "btnStartOperation";
			this.btnStartOperation.Size = new System.Drawing.Size(112, 24);
			this.btnStartOperation.TabIndex = 12;
			this.btnStartOperation.Text = "&Start Operation";
			this.btnStartOperation.Click += new System.EventHandler(this.btnStartOperation_Click);
			// 
			// btnCancelOperation
			// 
			this.btnCancelOperation.Location = new System.Drawing.Point(128, 248);
			this.btnCancelOperation.Name = "btnCancelOperation";
			this.btnCancelOperation.Size = new System.Drawing.Size(112, 24);
			this.btnCancelOperation.TabIndex = 13;
			this.btnCancelOperation.Text = "&Cancel Operation";
			this.btnCancelOperation.Click += new System.EventHandler(this.btnCancelOperation_Click);
			// 
			// frameLogon
			// 
			this.frameLogon.Controls.Add(this.cmdLogon);
			this.frameLogon.Controls.Add(this.txtUserName);
			this.frameLogon.Controls.Add(this.txtServerName);
			this.frameLogon.Controls.Add(this.txtPassword);
			this.frameLogon.Controls.Add(this.label1);
			this.frameLogon.Controls.Add(this.label2);
			this.frameLogon.Controls.Add(this.label3);
			this.frameLogon.Location = new System.Drawing.Point(8, 8);
			this.frameLogon.Name = "frameLogon";
			this.frameLogon.Size = new System.Drawing.Size(408, 144);
			this.frameLogon.TabIndex = 0;
			this.frameLogon.TabStop = false;
			this.frameLogon.Text = "Login";
			// 
			// cmdLogon
			// 
			this.cmdLogon.Location = new System.Drawing.Point(8, 112);
			this.cmdLogon.Name = "cmdLogon";
			this.cmdLogon.Size = new System.Drawing.Size(96, 24);
			this.cmdLogon.TabIndex = 19;
			this.cmdLogon.Text = "Logon";
			this.cmdLogon.Click += new System.EventHandler(this.cmdLogon_Click);
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(112, 52);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(288, 20);
			this.txtUserName.TabIndex = 4;
			this.txtUserName.Text = "";
			// 
			// txtServerName
			// 
			this.txtServerName.Location = new System.Drawing.Point(112, 20);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.Size = new System.Drawing.Size(288, 20);
			this.txtServerName.TabIndex = 2;
			this.txtServerName.Text = "http://localhost/garretra.Services/AutomationService.asmx";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(112, 84);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(288, 20);
			this.txtPassword.TabIndex = 7;
			this.txtPassword.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Server URL:";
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
			this.frameConfig.Location = new System.Drawing.Point(8, 160);
			this.frameConfig.Name = "frameConfig";
			this.frameConfig.Size = new System.Drawing.Size(408, 80);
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
			this.cmbOpType.Size = new System.Drawing.Size(288, 21);
			this.cmbOpType.TabIndex = 9;
			// 
			// txtConfig
			// 
			this.txtConfig.Location = new System.Drawing.Point(112, 49);
			this.txtConfig.Name = "txtConfig";
			this.txtConfig.Size = new System.Drawing.Size(288, 20);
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
			// cmdQuit
			// 
			this.cmdQuit.Location = new System.Drawing.Point(344, 344);
			this.cmdQuit.Name = "cmdQuit";
			this.cmdQuit.Size = new System.Drawing.Size(72, 24);
			this.cmdQuit.TabIndex = 15;
			this.cmdQuit.Text = "&Quit";
			this.cmdQuit.Click += new System.EventHandler(this.cmdQuit_Click);
			// 
			// frameOpLog
			// 
			this.frameOpLog.Controls.Add(this.txtLogPath);
			this.frameOpLog.Controls.Add(this.cmdGetLog);
			this.frameOpLog.Location = new System.Drawing.Point(8, 280);
			this.frameOpLog.Name = "frameOpLog";
			this.frameOpLog.Size = new System.Drawing.Size(408, 59);
			this.frameOpLog.TabIndex = 17;
			this.frameOpLog.TabStop = false;
			this.frameOpLog.Text = "Operation Log";
			// 
			// txtLogPath
			// 
			this.txtLogPath.Location = new System.Drawing.Point(112, 26);
			this.txtLogPath.Name = "txtLogPath";
			this.txtLogPath.Size = new System.Drawing.Size(288, 20);
			this.txtLogPath.TabIndex = 18;
			this.txtLogPath.Text = @"c:\temp\OpLog.xml";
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
			// MiteVexForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(426, 375);
			this.Controls.Add(this.frameOpLog);
			this.Controls.Add(this.cmdQuit);
			this.Controls.Add(this.frameConfig);
			this.Controls.Add(this.frameLogon);
			this.Controls.Add(this.btnStartOperation);
			this.Controls.Add(this.btnCancelOperation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MiteVexForm";
			this.Text = "GARRETRA Automation Service C# Sample";
			this.frameLogon.ResumeLayout(false);
			this.frameConfig.ResumeLayout(false);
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
			Application.Run(new MiteVexForm());		

		}

		/// <summary>
		/// Shows a warning and returns false until a logon has succeeded.
		/// </summary>
		private bool CheckIsLoggedIn()
		{
			if (!m_bConnected)
			{
				MessageBox.Show("Please Logon first.", m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Treats a null or empty operation key as no operation started.
		/// </summary>
		private bool CheckIsOperationStarted()
		{
			if (String.IsNullOrEmpty(m_strOpKey))
			{
				MessageBox.Show("Please start an operation first.", m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}

		private void btnStartOperation_Click(object sender, System.EventArgs e)
		{
			if (!CheckIsLoggedIn())
				return;

			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// With XmlResolver set to null, external entities and DTDs in the config file are
				// not resolved; a relative path loads from the current directory.
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(this.txtConfig.Text);

				// The cases follow the item order in cmbOpType; for example, index 2, "Calculate
				// Model", calls Calculate. An index of -1 matches no case, so no call is made and
				// the old key is kept.
				switch (this.cmbOpType.SelectedIndex)
				{
					case 0:
						m_strOpKey = m_Service.ExportModelData(m_strServiceKey, xmlDoc.InnerXml);
						break;
					case 1:
						m_strOpKey = m_Service.ImportModelData(m_strServiceKey, xmlDoc.InnerXml);
						break;
					case 2:
						m_strOpKey = m_Service.Calculate(m_strServiceKey, xmlDoc.InnerXml);
						break;
					case 3:
						m_strOpKey = m_Service.ExportReportData(m_strServiceKey, xmlDoc.InnerXml);
						break;
					case 4:
						m_strOpKey = m_Service.ValidateModel(m_strServiceKey, xmlDoc.InnerXml);
						break;
					case 5:
						m_strOpKey = m_Service.CopyModelData(m_strServiceKey, xmlDoc.InnerXml);
						break;
				}

				// No message on completion
			}
			catch (Exception ex)
			{
				// On any failure, whether loading the file or calling the server, m_strOpKey keeps
				// its previous value.
				MessageBox.Show("Caught exception while starting operation:  " + ex.Message, m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void btnCancelOperation_Click(object sender, System.EventArgs e)
		{
			if (!CheckIsLoggedIn())
				return;

			if (!CheckIsOperationStarted())
				return;

			Cursor.Current = Cursors.WaitCursor;

			try
			{
				m_Service.CancelOperation(m_strServiceKey, m_strOpKey);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Caught exception while cancelling operation:  " + ex.Message, m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The finally block still restores the cursor after this return, and the success
				// message is skipped.
				return;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			// Success message
			MessageBox.Show("Operation cancelled successfully.", m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void cmdQuit_Click(object sender, System.EventArgs e)
		{
			Close();		
		}


		private void cmdGetLog_Click(object sender, System.EventArgs e)
		{
			if (!CheckIsLoggedIn())
				return;

			if (!CheckIsOperationStarted())
				return;

			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// The log string is parsed as XML before it is saved, so a response that is not
				// XML throws and no file is written.
				string logString = m_Service.GetOperationLog(m_strServiceKey, m_strOpKey, 0);
				XmlDocument logDoc = new XmlDocument();
				logDoc.XmlResolver = null;

				logDoc.LoadXml(logString);

				// Save operation log to file
				logDoc.Save(this.txtLogPath.Text);

				// Success message
				MessageBox.Show("Operation Log written to " + this.txtLogPath.Text + ".", m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Caught exception while getting operation log:  " + ex.Message, m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void cmdLogon_Click(object sender, System.EventArgs e)
		{			
			Cursor.Current = Cursors.WaitCursor;

			// Assigned outside the try block, so the proxy points at the new server even when
			// logon fails.
			m_Service.Url = this.txtServerName.Text;

			try
			{
				// Sends the current Windows user's credentials for HTTP authentication; these are
				// separate from the user name and password passed to ConnectService.
				m_Service.Credentials = System.Net.CredentialCache.DefaultCredentials;
				m_strServiceKey = m_Service.ConnectService(this.txtUserName.Text, this.txtPassword.Text);

				// Set only after ConnectService returns; a failed logon clears it, as the Url
				// already points at the new server.
				m_bConnected = true;

				// Success message
				MessageBox.Show("Logon succeeded.", m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				m_bConnected = false;
				MessageBox.Show("Caught exception while logging on:  " + ex.Message, m_APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
	}
}
