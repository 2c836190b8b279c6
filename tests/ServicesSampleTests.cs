/*
 * Drives ServicesSampleForm against APIClass, whose events arrive as messages posted to the test
 * thread, so the tests pump until the expected boxes close. They cover starting an operation with
 * its progress list, cancelling, writing the log, and the disconnection and entries kept across a
 * reopen.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using AltaVex;
using ServicesSample;
using Xunit;

public class ServicesSampleTests : IDisposable
{
	readonly ServicesSampleForm m_Form = new ServicesSampleForm();
	readonly string m_LogPath = Path.GetTempFileName();

	public ServicesSampleTests()
	{
		// Index 2 selects Calculate, which the first progress line is later expected to name.
		FormDriver.Fill(m_Form, "localhost", "alice", m_LogPath, 2);
	}

	public void Dispose()
	{
		m_Form.Dispose();
		File.Delete(m_LogPath);
	}

	[Fact]
	public void StartOperationListsProgressAndReportsSuccess()
	{
		FormDriver.Type(m_Form, "txtUserName", "");
		Assert.Equal(new[] { "Please enter a user name" }, FormDriver.Click(m_Form, "btnStartOperation_Click"));

		FormDriver.Type(m_Form, "txtUserName", "alice");
		// The completion box opens after the start handler returns, so the click keeps pumping
		// until one text is caught.
		var texts = FormDriver.Click(m_Form, "btnStartOperation_Click", t => t.Count > 0);

		string key = FormDriver.Field<string>(m_Form, "m_strOpKey");
		Assert.Equal(new[] { key + "\r\nSUCCEEDED" }, texts);
		ListBox progress = FormDriver.Field<ListBox>(m_Form, "lstProgress");
		Assert.Equal(4, progress.Items.Count);
		Assert.Contains("Calculate", (string)progress.Items[0]);
		Assert.Contains("alice", (string)progress.Items[0]);
	}

	[Fact]
	public void CancelOperationEndsItFailed()
	{
		Assert.Equal(new[] { "Please initiate operation first." }, FormDriver.Click(m_Form, "btnCancelOperation_Click"));

		Assert.Empty(FormDriver.Click(m_Form, "btnStartOperation_Click"));
		string key = FormDriver.Field<string>(m_Form, "m_strOpKey");
		// This waits for two boxes: the cancel confirmation, and the completion box, whose status
		// after a cancel is FAILED.
		var texts = FormDriver.Click(m_Form, "btnCancelOperation_Click", t => t.Count > 1);

		// The completion box may open inside the modal loop of the cancel box, before it.
		Assert.Equal(new[] { "Operation cancelled successfully.", key + "\r\nFAILED" }, texts.OrderBy(t => t.Length));
	}

	[Fact]
	public void GetLogWritesTheOperationLog()
	{
		Assert.Equal(new[] { "Please initiate operation first." }, FormDriver.Click(m_Form, "cmdGetLog_Click"));

		FormDriver.Click(m_Form, "btnStartOperation_Click", t => t.Count > 0);
		Assert.Equal(new[] { "Operation Log written to " + m_LogPath + "." }, FormDriver.Click(m_Form, "cmdGetLog_Click"));

		XmlDocument log = new XmlDocument();
		log.Load(m_LogPath);
		Assert.Equal("SUCCEEDED", log.DocumentElement.GetAttribute("Status"));
		// Status is an attribute, not a child node, so all four children are Message elements.
		Assert.Equal(4, log.DocumentElement.ChildNodes.Count);
	}

	[Fact]
	public void ClosingDisconnectsAndSavesTheEntries()
	{
		FormDriver.Click(m_Form, "btnStartOperation_Click", t => t.Count > 0);
		// The service is read before the reopen because the old form is disposed afterwards.
		APIClass service = FormDriver.Field<APIClass>(m_Form, "m_Service");

		using (ServicesSampleForm next = FormDriver.Reopen(m_Form))
		{
			// Closing the old form disconnected its service, so a new operation there is refused.
			Assert.Throws<InvalidOperationException>(() => service.Calculate("<Configuration/>"));
			Assert.Equal("alice", FormDriver.Field<TextBox>(next, "txtUserName").Text);
			Assert.Equal(2, FormDriver.Field<ComboBox>(next, "cmbOpType").SelectedIndex);
			Assert.Equal(m_LogPath, FormDriver.Field<TextBox>(next, "txtLogPath").Text);
		}
	}
}
