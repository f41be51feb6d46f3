/*
 * Tests the MAPI wrapper with the MAPI32.DLL found at test time, whose output goes to the file
 * named by MAPI_OUTBOX. Also tests the text BugReportDetails builds from an exception chain.
 */
using System;
using System.IO;
using Belverex.SearchIndexExaminerWizard;
using Xunit;

namespace Belverex.SearchIndexExaminer.Tests
{
    public class BugReportTests
    {
        [Fact]
        public void mapiSendsThroughTheStandIn()
        {
            string outbox = Path.Combine(BehindTheCheck.newFolder(), "outbox.txt");
            // The assertion below expects this file to hold the To and Subject lines, a blank
            // line, the body and a line with a single dot.
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            Assert.True(Mapi.init());
            Mapi mapi = new Mapi();
            Assert.True(mapi.Logon(IntPtr.Zero));
            mapi.AddRecip("Support", "support@example.com", false);

            Assert.True(mapi.Send("Error report", "line one\nline two"));
            mapi.Logoff();
            Mapi.uninit();

            Assert.Equal("To: Support <support@example.com>\nSubject: Error report\n\nline one\nline two\n.\n", File.ReadAllText(outbox));
        }

        [Fact]
        public void mapiSendFailsWithoutAnOutbox()
        {
            // With the variable cleared, Send is expected to fail with code 2.
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", null);
            Assert.True(Mapi.init());
            Mapi mapi = new Mapi();
            mapi.Logon(IntPtr.Zero);

            Assert.False(mapi.Send("Error report", "text"));
            Assert.Equal("MAPI_E_FAILURE (2)", mapi.Error());
            mapi.Logoff();
            Mapi.uninit();
        }

        [Fact]
        public void exceptionDetailsFollowTheInnerException()
        {
            Exception error;
            try
            {
                throw new InvalidOperationException("outer", new IOException("inner"));
            }
            catch (Exception e)
            {
                error = e;
            }
            // Exception.Data entries are expected under an Additional details heading.
            error.Data["details"] = "more";

            string details = BugReportDetails.formatExceptionDetails(error);

            // Each section is a heading line followed by its text, with blank lines between
            // sections.
            Assert.StartsWith("\nouter\n\nException type:\nSystem.InvalidOperationException\n\nStack dump:\n", details);
            Assert.Contains("\n\nAdditional details:\nmore", details);
            // the inner one was never thrown, so it has no stack dump
            Assert.EndsWith("\n\nInner exception:\n\ninner\n\nException type:\nSystem.IO.IOException", details);
        }
    }
}
