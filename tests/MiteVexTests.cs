/*
 * Drives MiteVexForm against the service that the class fixture runs, with a fresh form and
 * temporary log file for each test. The tests check the message boxes shown by each button
 * handler: logon, starting each operation type and fetching its log, cancelling, and the entries
 * kept across a reopen.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MiteVex;
using Xunit;

public class MiteVexTests : IClassFixture<AutomationServiceFixture>, IDisposable
{
	/// <summary>
	/// These are in the order of the form's operation-type combo box, so index i must select
	/// Operations[i]. Each log's Operation attribute is checked against that entry.
	/// </summary>
	static readonly string[] Operations = { "ExportModelData", "ImportModelData", "Calculate", "ExportReportData", "ValidateModel", "CopyModelData" };

	readonly MiteVexForm m_Form = new MiteVexForm();
	/// <summary>
	/// GetTempFileName creates an empty file. It serves as the log target and also as a config that
	/// fails to load.
	/// </summary>
	readonly string m_LogPath = Path.GetTempFileName();

	public MiteVexTests(AutomationServiceFixture service)
	{
		FormDriver.Fill(m_Form, service.Url, "bob", m_LogPath, 0);
	}

	public void Dispose()
	{
		m_Form.Dispose();
		File.Delete(m_LogPath);
	}

	[Fact]
	public void Logon()
	{
		// A blank name makes the service refuse the logon, and the box shows the server's own
		// exception text.
		FormDriver.Type(m_Form, "txtUserName", " ");
		Assert.Equal(new[] { "Caught exception while logging on:  Logon refused: no user name." }, FormDriver.Click(m_Form, "cmdLogon_Click"));
		Assert.False(FormDriver.Field<bool>(m_Form, "m_bConnected"));

		FormDriver.Type(m_Form, "txtUserName", "bob");
		Assert.Equal(new[] { "Logon succeeded." }, FormDriver.Click(m_Form, "cmdLogon_Click"));
	}

	[Fact]
	public void StartEachOperationTypeAndGetItsLog()
	{
		// Start and get-log are tried before logon and before any operation, so that they show
		// their guard messages.
		Assert.Equal(new[] { "Please Logon first." }, FormDriver.Click(m_Form, "btnStartOperation_Click"));
		FormDriver.Click(m_Form, "cmdLogon_Click");
		Assert.Equal(new[] { "Please start an operation first." }, FormDriver.Click(m_Form, "cmdGetLog_Click"));
		FormDriver.Type(m_Form, "txtConfig", m_LogPath);
		Assert.StartsWith("Caught exception while starting operation:  ", FormDriver.Click(m_Form, "btnStartOperation_Click")[0]);
		FormDriver.Type(m_Form, "txtConfig", FormDriver.SampleConfig);

		for (int index = 0; index < Operations.Length; index++)
		{
			FormDriver.Field<ComboBox>(m_Form, "cmbOpType").SelectedIndex = index;
			// No box means the operation started. The test checks only the log's Operation and
			// Key, not its status.
			Assert.Empty(FormDriver.Click(m_Form, "btnStartOperation_Click"));
			Assert.Equal(new[] { "Operation Log written to " + m_LogPath + "." }, FormDriver.Click(m_Form, "cmdGetLog_Click"));

			XmlDocument log = new XmlDocument();
			log.Load(m_LogPath);
			Assert.Equal(Operations[index], log.DocumentElement.GetAttribute("Operation"));
			Assert.Equal(FormDriver.Field<string>(m_Form, "m_strOpKey"), log.DocumentElement.GetAttribute("Key"));
		}
	}

	[Fact]
	public void CancelOperation()
	{
		FormDriver.Click(m_Form, "cmdLogon_Click");
		Assert.Equal(new[] { "Please start an operation first." }, FormDriver.Click(m_Form, "btnCancelOperation_Click"));

		FormDriver.Click(m_Form, "btnStartOperation_Click");
		Assert.Equal(new[] { "Operation cancelled successfully." }, FormDriver.Click(m_Form, "btnCancelOperation_Click"));
	}

	[Fact]
	public void ClosingSavesTheEntries()
	{
		// A non-default index shows that the closed form saved this choice, rather than the new
		// form simply defaulting to it.
		FormDriver.Field<ComboBox>(m_Form, "cmbOpType").SelectedIndex = 3;

		using (MiteVexForm next = FormDriver.Reopen(m_Form))
		{
			Assert.Equal("bob", FormDriver.Field<TextBox>(next, "txtUserName").Text);
			Assert.Equal(3, FormDriver.Field<ComboBox>(next, "cmbOpType").SelectedIndex);
			Assert.Equal(m_LogPath, FormDriver.Field<TextBox>(next, "txtLogPath").Text);
		}
	}
}
