/*
 * Runs scenes through Session, which takes a scene name and text commands and gathers the printed
 * output. Checks that Intro passes to Main only after about 3.6 seconds, and that Restart resets
 * the size slider and label while Quit ends the run.
 */
using System.Text.RegularExpressions;
using Xunit;

public class AppTests
{
    [Fact]
    public void IntroLoadsMainAfterThreePointSixSeconds()
    {
        var session = new Session();
        Assert.Contains("Scene Intro:", session.Play("Intro", "wait 3", "list"));
        Assert.DoesNotContain("Scene Main", session.Output);
        Assert.Contains("Scene Main:", session.Play("Intro", "wait 3.6", "list"));
    }

    [Fact]
    public void RestartBringsTheSizeSliderBackAndQuitEndsTheRun()
    {
        var session = new Session();
        // Sliding 30 above the 160 mm default gives the 190.0 mm the first TextX check expects.
        session.Play("Main", "slide SizeX 30", "show TextX", "click Restart", "show SizeX", "show TextX", "click Quit", "show SizeX");
        Assert.Contains("\"190.0 mm\"", session.Shown("TextX", 0));
        Assert.Contains("value 0 ", session.Shown("SizeX"));
        Assert.Contains("\"160.0 mm\"", session.Shown("TextX"));
        Assert.Single(Regex.Matches(session.Output, "SizeX: active"));
    }
}
