using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives a form as a user does: sets its private controls, calls its click handlers and
/// answers every message box that opens meanwhile (see ../shared/TESTING.md).
/// </summary>
static class FormDriver
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	public static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, Private).GetValue(owner);
	}

	public static void Type(Form form, string control, string text)
	{
		Field<Control>(form, control).Text = text;
	}

	/// <summary>
	/// Shows the form with its entries filled in; the config file is the shipped sampleconfig.xml.
	/// </summary>
	public static void Fill(Form form, string server, string user, string logPath, int opType)
	{
		form.Show();
		Type(form, "txtServerName", server);
		Type(form, "txtUserName", user);
		Type(form, "txtConfig", SampleConfig);
		Type(form, "txtLogPath", logPath);
		Field<ComboBox>(form, "cmbOpType").SelectedIndex = opType;
	}

	public static readonly string SampleConfig = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sampleconfig.xml");

	/// <summary>
	/// Calls the handler, then pumps messages until done says the texts of the message boxes
	/// closed so far suffice; returns those texts.
	/// </summary>
	public static List<string> Click(Form form, string handler, Func<List<string>, bool> done = null)
	{
		List<string> texts = new List<string>();
		HashSet<Form> seen = new HashSet<Form>();
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			// A box that opens while another is up is nested in its modal loop: close the newest.
			Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm");
			if (box == null)
				return;
			if (seen.Add(box))
				texts.Add(Field<string>(box, "msgbox_text"));
			box.Close();
		};
		timer.Start();
		try
		{
			form.GetType().GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty });
			if (done != null)
				PumpUntil(() => done(texts));
		}
		finally
		{
			timer.Dispose();
		}
		return texts;
	}

	/// <summary>
	/// Pumps messages, so that events posted to this thread arrive, until done or 15 seconds on.
	/// </summary>
	public static void PumpUntil(Func<bool> done)
	{
		for (DateTime end = DateTime.Now.AddSeconds(15); !done() && DateTime.Now < end; Thread.Sleep(20))
			Application.DoEvents();
	}

	/// <summary>
	/// Closes the shown window as its Quit button does and shows a new one.
	/// </summary>
	public static T Reopen<T>(T form) where T : Form, new()
	{
		Click(form, "cmdQuit_Click");
		Assert.True(form.IsDisposed);
		T next = new T();
		next.Show();
		return next;
	}
}
