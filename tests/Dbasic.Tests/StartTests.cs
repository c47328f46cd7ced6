/*
 * These tests load a BASIC listing from the test output folder into a Program, look up its
 * controls by name, and check the state the designer set up. They then drive UI actions through Do
 * so that event subs run and their effects can be asserted.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    public class StartTests
    {
        [Fact]
        public void ExampleShowsTheDesignersControlsAndTheClickSubChangesTheLabel()
        {
            string listing = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hello.lst"));
            using (Program p = new Program(listing))
            {
                CEnhancedForm form = p.Control<CEnhancedForm>("form1");
                CEnhancedLabel label = p.Control<CEnhancedLabel>("label1");
                CEnhancedButton button = p.Control<CEnhancedButton>("button1");
                Assert.Same(form, p.cr.mainForm);
                Assert.True(Program.Ui(() => form.Visible));
                Assert.Equal("Hello", form.Text);
                Assert.Same(form, label.Parent);
                Assert.Equal("Press the button", label.Text);
                // The Rectangle arguments are x, y, width and height.
                Assert.Equal(new System.Drawing.Rectangle(20, 70, 80, 28), button.Bounds);
                Assert.Equal("Click", button.Text);

                // The next assertion relies on the click sub having finished when Do returns.
                p.Do(() => button.PerformClick());

                Assert.Equal("Clicked", label.Text);
            }
        }

        [Fact]
        public void SpeechExampleSaysTheTextBoxTextToAWavFileAndTheLabelShowsItWasSaid()
        {
            using (Program p = new Program())
            {
                LibraryTests.StartWithSpeech(p, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Speech.lst")), () =>
                {
                    // The text is set before the click, so the label is expected to read "Said: "
                    // followed by this text.
                    p.Do(() => p.Control<CEnhancedTextBox>("textbox1").Text = "Good morning");
                    p.Do(() => p.Control<CEnhancedButton>("button1").PerformClick());
                });

                Assert.Equal("Said: Good morning", p.Control<CEnhancedLabel>("label1").Text);
                // Exactly one wav file must exist in the wav folder under p.dir. It must be larger
                // than 10000 bytes, so a nearly empty file fails.
                Assert.True(new FileInfo(Assert.Single(Directory.GetFiles(Path.Combine(p.dir, "wav"), "*.wav"))).Length > 10000);
            }
        }
    }
}
