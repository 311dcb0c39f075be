/*
 * Tests the simulator two ways: by running the program's entry point and matching its console
 * trace, and by driving a Simulator<int> directly for the end-time cutoff and the refusal of
 * undeclared names.
 */
using NDes.Core;
using System;
using System.IO;
using Xunit;

namespace NSmplTest
{
    public class Tests
    {
        [Fact]
        public void ProgramTracesFaultRepairAndRetestInOrder()
        {
            var output = new StringWriter();
            // Output is captured and input is emptied, so the run needs no keyboard and its trace
            // can be searched.
            Console.SetOut(output);
            Console.SetIn(new StringReader(""));
            // The args array passed is null.
            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[1]);

            Assert.Contains(@"Facility '4' state was changed from 'FAULT_FREE' to 'FAULTY' at time 40
Event 'TEST' ocurred at time 50 in facility '5'
Facility '5' state is 'FAULT_FREE'
Event 'TEST' ocurred at time 50 in facility '7'
Facility '7' state is 'FAULT_FREE'
Event 'REPAIR' ocurred at time 90 in facility '4'
Facility '4' state was changed from 'FAULTY' to 'FAULT_FREE' at time 90
Event 'TEST' ocurred at time 130 in facility '4'
Facility '4' state is 'FAULT_FREE'
", output.ToString());
        }

        [Fact]
        public void RunStopsAfterEndTimeAndUndeclaredNamesAreRefused()
        {
            var s = new Simulator<int>("Rules", 100);
            s.AddState("UP");
            s.AddEventType("TEST");
            s.AddFacility("a", "UP", 0);
            var raised = 0;
            s.EventOcurred += (object sender, EventOcurredEventArgs<int> e) => raised++;
            // With endTime 100, the event at 100 runs and the one at 101 stays queued.
            s.Schedule("a", "TEST", 100);
            s.Schedule("a", "TEST", 101);
            s.Run();
            Assert.Equal(1, raised);

            // Each refused call's message must quote the bad name.
            Assert.Contains("'DOWN'", Assert.Throws<ArgumentException>(() => s.ChangeState("a", "DOWN")).Message);
            Assert.Contains("'REPAIR'", Assert.Throws<ArgumentException>(() => s.Schedule("a", "REPAIR", 1)).Message);
            Assert.Contains("'b'", Assert.Throws<ArgumentException>(() => s.Schedule("b", "TEST", 1)).Message);
        }
    }
}
