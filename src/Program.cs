/*
 * Builds a small discrete-event simulation of eight facilities, schedules a few starting events
 * and runs it, while console handlers react to what happens. The handlers chain events: FAULTY
 * marks the facility faulty and schedules REPAIR, REPAIR restores FAULT_FREE and schedules TEST,
 * and any other event just prints the state. States and event types are registered before
 * facilities and schedules refer to them.
 */
using NDes.Core;
using System;

namespace NSmplTest
{
    public class Program
    {
        static StateChangedEventHandler<int> stateChangedHandler;

        static void Main(string[] args)
        {
            try
            {
                var s = new Simulator<int>("Testing", 2000);
                // Handlers are attached before Run so events raised during the run reach them.
                SetEvents(s);

                s.AddState("FAULTY", "FAULT_FREE", "UNKNOW");
                s.AddEventType("TEST", "REPAIR", "FAULTY");

                for (int cont = 0; cont < 8; cont++)
                {
                    // Facility names are the loop counter as text, "0" to "7", which is how
                    // Schedule addresses them.
                    Console.WriteLine("Added facility {0}", s.AddFacility(cont.ToString(), "FAULT_FREE", cont).Name);
                }

                s.Schedule("0", "TEST", 10);
                s.Schedule("1", "TEST", 20);
                // Only facility "4" gets a FAULTY event, so only it goes through the fault and
                // repair sequence.
                s.Schedule("4", "FAULTY", 40);
                s.Schedule("5", "TEST", 50);
                s.Schedule("7", "TEST", 50);
                s.Run();
            }
            catch (Exception e)
            {
                // Any failure during setup or the run prints its message and falls through to the
                // wait for Enter.
                Console.WriteLine(e.Message);
            }

            Console.ReadLine();
        }

        static void SetEvents(Simulator<int> s)
        {
            s.EventOcurred += (object sender, EventOcurredEventArgs<int> e) =>
            {
                Console.WriteLine("Event '{0}' ocurred at time {1} in facility '{2}'", e.Event.EventType, e.Event.Time, e.Event.Token.Name);

                switch (e.Event.EventType)
                {
                    case "FAULTY":
                        s.ChangeState(e.Event.Token.Name, "FAULTY");
                        s.Schedule(e.Event.Token.Name, "REPAIR", 50);
                        break;

                    case "REPAIR":
                        s.ChangeState(e.Event.Token.Name, "FAULT_FREE");
                        s.Schedule(e.Event.Token.Name, "TEST", 40);
                        break;

                    // TEST events schedule nothing further.
                    default:
                        Console.WriteLine("Facility '{0}' state is '{1}'", e.Event.Token.Name, e.Event.Token.State);
                        break;
                }
            };
            s.StateChanged += (object sender, StateChangedEventArgs<int> e) =>
            {
                Console.WriteLine("Facility '{0}' state was changed from '{1}' to '{2}' at time {3}", 
                    e.Facility.Name, e.OldState, e.NewState, e.Time);
            };
        }
    }
}
