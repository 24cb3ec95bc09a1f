/*
 * Runs a job whose Run reports progress and then throws, and checks that StartAsync passes the
 * exception text on through Finished with OK false.
 */
using System;
using System.Threading;
using CommandInterface;
using Xunit;

// A job that fails in its own thread tells why in its finish message.
public class JobFailureTests
{
    sealed class FailingJob : Job
    {
        protected override void Run()
        {
            PerformShowProgress(1, 2, "Writing...");
            throw new InvalidOperationException("The disk is full.");
        }
    }

    [Fact]
    public void AnErrorInTheJobsThreadIsTheFinishMessage()
    {
        var job = new FailingJob();
        var finished = new ManualResetEvent(false);
        ShowProgressEventArgs end = null;
        // The handler stores the arguments before it sets the event, so end is filled once WaitOne
        // returns true.
        job.Finished += (o, e) => { end = e; finished.Set(); };
        job.StartAsync(null);
        // WaitOne returns false after five seconds if Finished never fires, so the test fails
        // rather than hangs.
        Assert.True(finished.WaitOne(5000));
        Assert.False(end.OK);
        Assert.Equal("The disk is full.", end.Message);
    }
}
