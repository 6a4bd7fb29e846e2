using UnityEngine;
using DOMINO.CLIENT;
using Xunit;

namespace DOMINO.TESTS
{
	// The engine's frame loop is one per process: the tests that run it share this collection.
	[Collection("Engine")]
	public class StartTests
	{
		// Job 1 without servers: the lobby scene comes up and ends on the bad-connection message with Exit,
		// whose button ends the program.
		[Fact]
		public void StartWithoutServerEndsOnBadConnectionMessage()
		{
			EngineRun.Start();

			// No servers are running, so the connection fails and the start ends on the OK page.
			Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance != null && GuiPageOk.Instance.mIsSelected));
			string screen = EngineLoop.Screen();
			// The screen text shows the message's line breaks as " / ".
			Assert.Contains(LocalizeManager.GetGuiText(EnumGuiId.ERROR_BAD_CONNECTION_TO_SERVER).Replace("\n", " / "), screen);
			Assert.Contains(LocalizeManager.GetGuiText(EnumGuiId.EXIT), screen);

			// SelectPrevPage is the Exit button here, and it ends the program.
			GuiPageOk.Instance.SelectPrevPage();
			Assert.True(EngineRun.RunUntil(() => EngineLoop.IsQuitting));
		}
	}
}
