using Xunit;

namespace DBSwitch_2.Tests
{
    /// <summary>The pre-switch checks: job queue (J4), client queues (J5), server data (J6).</summary>
    public class ChecksTests
    {
        const string InitOra = @"c$/ORACLE/ORA81/database/initduplex.ora";

        [Fact]
        public void JobQueueAt10IsLogged()
        {
            using (var run = new RunFolder())
            {
                run.Share(RunFolder.Old, InitOra, "db_name = duplex\njob_queue_processes = 10\n");
                new actions().JobQueProcesses();
                Assert.Contains("Job Queue Process ist  auf 10", run.Log("JobQuestatus.log"));
            }
        }
    }
}
