/*
 * Checks that a newly shown chat window greets the user, reports that the network is available and
 * announces the user online. The form runs on its own STA thread, and the assertions are made
 * afterwards on the test thread.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    public class ChatFormTests
    {
        [Fact]
        public void Start_OpensWithWelcomeTextAndShowsItselfOnline()
        {
            String chat = null;
            Exception error = null;

            // Any exception here is kept in error, because thrown on this thread it would not fail
            // the test.
            Thread ui = new Thread(() => {
                try {
                    using (chatForm form = new chatForm()) {
                        form.Show();
                        Control chatBox = form.Controls.Find("chatRichTextBox", true)[0];
                        // Pumps messages at most 500 times, 20 ms apart, which gives the online
                        // line about ten seconds to appear.
                        for (Int32 i = 0; i < 500 && !chatBox.Text.Contains("is now online."); i++) {
                            Application.DoEvents();
                            Thread.Sleep(20);
                        }
                        chat = chatBox.Text;
                    }
                }
                catch (Exception ex) {
                    error = ex;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();

            Assert.Null(error);
            Assert.StartsWith("Welcome to (Really) Simple IM!", chat);
            Assert.Contains("Network is available.", chat);
            Assert.Contains("is now online.", chat);
        }
    }
}
