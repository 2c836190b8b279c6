/*
 * Checks that APIClass routes handlers through the event provider: removing a handler that was
 * never added does nothing, and a removed handler gets no events while the others still do.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AltaVex;
using Xunit;

public class AltaVexTests
{
	[Fact]
	public void RemovingBeforeAnyAddDoesNothingAndARemovedHandlerIsUnadvised()
	{
		// Creating a control installs the Windows Forms synchronization context on this thread.
		// APIClass captures that context to post its events, so the control must exist first.
		using (new Control())
		{
			APIClass service = new APIClass();
			service.OnOperationMessage -= (key, message) => { };
			service.OnOperationComplete -= (key, status) => { };
			List<string> removed = new List<string>(), kept = new List<string>();
			int result = -1;
			_IAPIEvents_OnOperationMessageEventHandler remove = (key, message) => removed.Add(message);
			service.OnOperationMessage += remove;
			service.OnOperationMessage += (key, message) => kept.Add(message);
			service.OnOperationComplete += (key, status) => result = status;
			service.OnOperationMessage -= remove;

			service.Connect("localhost", "carol", "");
			service.ImportModelData("<Model/>");
			FormDriver.PumpUntil(() => result != -1);

			Assert.Equal(1, result);
			Assert.Empty(removed);
			Assert.Equal(4, kept.Count);
		}
	}
}
